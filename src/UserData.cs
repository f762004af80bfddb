/*
 * Holds the player's coins, keys, art style and free-revive count, mirroring each to PlayerPrefs
 * as it changes. Init must run first: it fetches the coin and key change subjects from
 * SubjectManager. Load, Reset, AddCoin and AddKey notify those subjects after updating the counts.
 */
using UnityEngine;

public class UserData : Singleton<UserData>
{
    public enum eArtStyle
    {
        ART_STYLE_BEGIN = 0,
        
        ART_STYLE_NORMAL    = 1,
        ART_STYLE_BLOCK     = 2,

        ART_STYLE_END,
    }
    
    private const int DEFAULT_COINS = 1000;
    private const string KEY_FREE_REVIVE_USED = "freeReviveUsed";
    private const string NUM_KEYS_KEY = "numKeys";
    private const string NUM_COINS_KEY = "numCoins";
    
    private int m_keyCount;
    private int m_coinCount;
    
    private CoinChangedSubject m_coinChangedSubject;
    private KeyChangedSubject m_keyChangedSubject;
    
    private int m_freeReviveUsed;

    /// <summary>
    /// Reads and writes PlayerPrefs directly on every access instead of using a cached field.
    /// </summary>
    public int FreeReviveUsed {
        get { return PlayerPrefs.GetInt(KEY_FREE_REVIVE_USED, 0); }
        set { PlayerPrefs.SetInt(KEY_FREE_REVIVE_USED, value); }
    }

    private eArtStyle m_artStyle = eArtStyle.ART_STYLE_NORMAL;
    
    private UserData() { }
    
    public void Init()
    {
        m_coinChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinChangedSubject>();
        m_keyChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<KeyChangedSubject>();

        Load();
    }
    
    public bool Load()
    {
        if (PlayerPrefs.HasKey("ArtStyle"))
        {
            m_artStyle = (eArtStyle)PlayerPrefs.GetInt("ArtStyle");
        }
        
        m_keyCount = PlayerPrefs.GetInt(NUM_KEYS_KEY, 0);
        // A player without a saved coin count starts with DEFAULT_COINS, 1000.
        m_coinCount = PlayerPrefs.GetInt(NUM_COINS_KEY, DEFAULT_COINS);

        m_coinChangedSubject.Notify();
        m_keyChangedSubject.Notify();

        FreeReviveUsed = PlayerPrefs.GetInt(KEY_FREE_REVIVE_USED, 0);
        return true;
    }
    
    public void Save()
    {
        PlayerPrefs.SetInt("ArtStyle", (int)m_artStyle);
        PlayerPrefs.SetInt(NUM_KEYS_KEY, m_keyCount);
        PlayerPrefs.SetInt(NUM_COINS_KEY, m_coinCount);
        PlayerPrefs.SetInt(KEY_FREE_REVIVE_USED, FreeReviveUsed);
    }
    
    public void Reset()
    {
        m_keyCount = 0;
        m_coinCount = DEFAULT_COINS;
        // Goes through the property, so the zero is written to PlayerPrefs at once.
        FreeReviveUsed = 0;

        Save();
        
        m_coinChangedSubject.Notify();
        m_keyChangedSubject.Notify();
    }
    
    public eArtStyle ArtStyle
    {
        get { return m_artStyle; }
        set { m_artStyle = value; 
        
            PlayerPrefs.SetInt("ArtStyle", (int)m_artStyle);
        }
    }
    
    public void AddCoin(int count)
    {
        // A negative count spends, and the total is clamped at zero, so 50 coins minus 80 leaves
        // 0.
        m_coinCount += count;

        if (m_coinCount < 0)
        {
            m_coinCount = 0;
        }

        PlayerPrefs.SetInt(NUM_COINS_KEY, m_coinCount);

        m_coinChangedSubject.Notify();
    }
    
    public int GetCoin()
    {
        return m_coinCount;
    }
    
    public void AddKey(int count)
    {
        m_keyCount += count;

        if (m_keyCount < 0)
        {
            m_keyCount = 0;
        }

        PlayerPrefs.SetInt(NUM_KEYS_KEY, m_keyCount);

        m_keyChangedSubject.Notify();

        // Only spending is reported to analytics, with the negative count passed as is.
        if(count<0)
            StatisticsAnalytics.Use("key", count, 0);
    }
    
    public int GetKey()
    {
        return m_keyCount;
    }
}
