using System;
using UnityEngine;
using System.Xml;
using System.IO;

/// <summary>
/// For global variable(s) or global setting(s).
/// </summary>
public class Global : MonoBehaviour
{
    public const string XNODE_REVIVE_COST_MULTIPLIER = "ReviveCostMultiplier";
    public const string XNODE_FREE_REVIVE = "FreeReviveTimes";
    public const string XNODE_FREE_REVIVE_SHOW = "FreeReviveTimesShow";
    public const string XNODE_MIN_AD_COINS = "CoinVideoAdMin";
    public const string XNODE_MAX_AD_COINS = "CoinVideoAdMax";
    /// <summary>
    /// These key strings are already in saved player data, so renaming them would reset every
    /// player's mute choice.
    /// </summary>
    public const string KEY_MUTE_SOUND = "is_mute_sound"; //immutable for saving.
    public const string KEY_MUTE_MUSIC = "is_mute_music"; //immutable for saving.

    public static bool IsMuteSound
    {
        // Stored inverted: 0 means muted and 1 means audible, and a missing key defaults to 1, so
        // a fresh install starts unmuted.
        get { return PlayerPrefs.GetInt(KEY_MUTE_SOUND, 1) == 0 ? true : false; }
        set
        {
            // Writes 0 for muted and 1 for unmuted, matching the inverted read in the getter.
            int mute = 1;
            if (value) mute = 0;
            PlayerPrefs.SetInt(KEY_MUTE_SOUND, Mathf.FloorToInt(mute));
        }
    }

    public static bool IsMuteMusic
    {
        get { return PlayerPrefs.GetInt(KEY_MUTE_MUSIC, 1) == 0 ? true : false; }
        set { 
            int mute = 1; 
            if(value) mute = 0;
            PlayerPrefs.SetInt(KEY_MUTE_MUSIC, Mathf.FloorToInt(mute)); 
        }
    }

    public static int FreeWakeupTotal
    {
        get
        {
            int total = 0;
            // A missing config node gives an empty string, the parse fails and the total stays 0,
            // so no free revives.
            int.TryParse(Global.GetMiscData(XNODE_FREE_REVIVE), out total);
            return total;
        }
    }

    /// <summary>
    /// This value is only used to show the free times.
    /// </summary>
    public static int FreeWakeupShow
    {
        get
        {
            int total = 0;
            int.TryParse(Global.GetMiscData(XNODE_FREE_REVIVE_SHOW), out total);
            return total;
        }
    }

    public static int FreeWakeupUsed
    {
        get
        {
            int used = 0;
            // Returns 0 used when no user data exists yet.
            if (Singleton<UserData>.Instance() != null)
            {
                return Singleton<UserData>.Instance().FreeReviveUsed;
            }
            return used;
        }
    }

    public static int FreeWakeupRemain
    {
        get
        {
            int remain = 0;
            // Clamped at 0 so that lowering the configured total below what was already used never
            // yields a negative count.
            remain = Global.FreeWakeupTotal - Global.FreeWakeupUsed;
            if (remain < 0) remain = 0;
            return remain;
        }
    }

    [SerializeField]
    private TextAsset MiscXML = null;

    public static int CHARACTER_GACHA_COST = 1000;

    public AudioSource m_audioSource;
    public UnityEngine.Audio.AudioMixerGroup m_mixerGroup;

    private static XmlDocument Misc_ = null;

    ///for video rewards record
    private bool isAvailableVideo_ = false;

    public static bool VideoRecording = false;

    private System.IO.StreamWriter _writer;

    public bool AskedForNotification = false;
    public static bool isSelect = false;
    public static int PassRoomCount;
    public static int TotalScore;
    public static int BaseScore;
    public static int BonusScore;
    public static int loginCount=0;
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        // The log is recreated on every launch, so it only ever holds the current session.
        System.IO.File.Delete(UnityEngine.Application.persistentDataPath + "/log.txt");
        _writer = System.IO.File.AppendText(UnityEngine.Application.persistentDataPath + "/log.txt");

        _writer.Write("\n\n=============== Game started ================\n\n");

        // Every Unity log message from here on is appended to the file until OnDestroy closes the
        // writer.
        UnityEngine.Application.logMessageReceived += HandlelogMessageReceived;

        // Without a config asset Misc_ stays null and every lookup below returns 0 or an empty
        // string.
        if (MiscXML != null)
        {
            Misc_ = new XmlDocument();
            Misc_.LoadXml(MiscXML.text);
        }
    }

    // fps 
    private float m_lastTime;
    private int m_recordFPSTimes;
    private int m_totalFPSCount;
    private float m_updateInterval = 0.2f;
    private int m_frames;
    public static int FPS;
    public static int AVE_FPS;

    private void Update()
    {
        m_frames++;
        float timeNow = Time.realtimeSinceStartup;
        // For example, 12 frames over 0.25 s gives an FPS of 48; readings refresh only after more
        // than 0.2 s.
        float deltaTime = timeNow - m_lastTime;
        if (deltaTime > m_updateInterval)
        {
            FPS = Mathf.CeilToInt(m_frames / deltaTime);
            m_totalFPSCount = m_totalFPSCount + FPS;
            // Running mean of all samples; recordFPSTimes + 1 counts the sample just added, e.g. a
            // total of 150 over 3 samples gives 50.
            AVE_FPS = Mathf.CeilToInt(m_totalFPSCount / (float)(m_recordFPSTimes + 1));
            m_frames = 0;
            m_lastTime = timeNow;
            m_recordFPSTimes++;
        }
    }

    void HandlelogMessageReceived(string condition, string stackTrace, UnityEngine.LogType type)
    {
        if (_writer != null)
        {
            string s = string.Format("\n {0} {1} \n {2}\n {3}", DateTime.Now, type, condition, stackTrace);
            _writer.Write(s);
        }
    }

    void OnDestroy()
    {
        _writer.Close();
    }

    void Start()
    {
        m_audioSource = this.gameObject.AddComponent<AudioSource>();
        //For the video rewards

        isAvailableVideo_ = Singleton<ADManager>.Instance().HasVideoAd();
    }

    public static int sGetMiscIntValue(string ValueName)
    {
        if (Misc_ == null)
            return 0;

        // The name is used as an XPath relative to the root element, so it must be a direct child
        // name.
        XmlNode nodeValue = Misc_.DocumentElement.SelectSingleNode(ValueName);

        if (nodeValue != null)
        {
            int value = 0;
            // A node with no text child makes FirstChild null here and this line throws.
            if (int.TryParse(nodeValue.FirstChild.Value.ToString(), out value))
            {
                return value;
            }
        }
        return 0;
    }

    public static float sGetMiscFloatValue(string ValueName)
    {
        if (Misc_ == null)
            return 0f;

        XmlNode nodeValue = Misc_.DocumentElement.SelectSingleNode(ValueName);

        if (nodeValue != null)
        {
            float value = 0f;
            if (float.TryParse(nodeValue.FirstChild.Value.ToString(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
        }
        return 0f;
    }

    public static string sGetMiscValue(string ValueName)
    {

        if (Misc_ == null)
            return string.Empty;

        XmlNode nodeValue = Misc_.DocumentElement.SelectSingleNode(ValueName);

        if (nodeValue != null)
        {
            return nodeValue.FirstChild.Value.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Get the data of misc.xml
    /// </summary>
    /// <param name="nodeName">XNODE_MIN_REVIVE_COST_MULTIPLIER</param>
    /// <returns></returns>
    public static string GetMiscData(string nodeName)
    {
        if (Misc_ == null)
            return string.Empty;

        XmlNode nodeValue = Misc_.DocumentElement.SelectSingleNode(nodeName);

        if (nodeValue != null)
        {
            return nodeValue.FirstChild.Value.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Is gift cooldown is completed.
    /// </summary>
    /// <returns>
    /// true - Gift is available and can be claim.
    /// false - Timer not yet elapsed.
    /// </returns>
    public Boolean IsGiftCooldownCompeleted()
    {
        long cdTimer = this.getGiftCooldown();

        //We get DateTime here and convert it into timespan.
        TimeSpan cu_tsp = new TimeSpan(System.DateTime.UtcNow.Ticks);
        //到现在为止的总秒数
        string old_tsp = PlayerPrefs.GetString("LastFreeGiftTimeSpan", string.Empty);

        double oldTimeSpan = cu_tsp.TotalSeconds;
        if (old_tsp.Length > 0)
            double.TryParse(old_tsp, out oldTimeSpan);

        double offset = cu_tsp.TotalSeconds - oldTimeSpan;

        // A zero or negative offset means nothing was saved yet (or the clock moved back); then
        // only the first gift, count 1, is granted.
        if (offset > 0)
        {
            if ((long)offset >= cdTimer)//past time > Gift cooldown
            {
                return true;
            }
        }
        else//Setting 1st time.
        {
            // FreeGiftTime starts at 1 and ResetFreeGiftCooldown raises it by 1 after each claim.
            int times = PlayerPrefs.GetInt("FreeGiftTime", 1);
            if (times == 1)
            {
                return true;
            }
        }
        return false;
    }

    private long getGiftCooldown()
    {
        int times = 1;
        //We get the current number of times we got the gift.
        times = PlayerPrefs.GetInt("FreeGiftTime", 1);

        //We now get the current gift cooldown time.
        long cdTime = 0;

        string cdString = string.Empty;

        string cdFreeGft = Yodo1SDK.OnlineValue("FreeGiftCooldown"); ;
        if (!string.IsNullOrEmpty(cdFreeGft))
        {
            //Break the values.
            try
            {
                string[] cdTimes = cdFreeGft.Split(',');

                // Past the 6th claim the last listed value repeats; otherwise the claim count
                // indexes the list directly, so index 0 is never used.
                if (times > 6)
                {
                    //The last value is repeatable.
                    cdString = cdTimes[cdTimes.Length - 1];
                }
                else
                {
                    // A list shorter than times + 1 throws here and is caught, which falls back to
                    // the local config.
                    cdString = cdTimes[times];
                }
            }
            catch (Exception)
            {
                //Just catch
            }

        }

        //If from remote setting did not work,then just read data from local.
        if (string.IsNullOrEmpty(cdString))
        {
            if (times > 6)
            {
                //We will always grab the 6th cooldown value.
                cdString = Global.GetMiscData("FreeGiftCooldown");
            }
            else
            {
                // For example, claim 3 reads node FreeGiftCooldown3; past 6 the plain
                // FreeGiftCooldown node is used.
                cdString = Global.GetMiscData("FreeGiftCooldown" + times);
            }
        }

        // An unparsable or empty value gives a cooldown of 0, which makes the gift always
        // available.
        long.TryParse(cdString, out cdTime);

        return cdTime;
    }

    /// <summary>
    /// Get the remaining time before you claim the free gift.
    /// </summary>
    /// <returns>
    ///Remaining gift time in seconds.
    ///0 = Free gift is available and unclaimed.
    /// </returns>
    public long GetGiftCooldownTimer()
    {
        long cdTimer = this.getGiftCooldown();

        //We get DateTime here and convert it into timespan.
        TimeSpan cu_tsp = new TimeSpan(System.DateTime.UtcNow.Ticks);

        string old_tsp = PlayerPrefs.GetString("LastFreeGiftTimeSpan", cu_tsp.TotalSeconds.ToString());

        double oldTimeSpan = cu_tsp.TotalSeconds;
        double.TryParse(old_tsp, out oldTimeSpan);

        long offset = (long)cu_tsp.TotalSeconds - (long)oldTimeSpan;

        // Truncating both values to whole seconds keeps the result an integer count of seconds;
        // e.g. a 3600 cooldown with 1000 elapsed returns 2600.
        if (offset < cdTimer)
        {
            return cdTimer - offset;
        }
        return 0;
    }

    /// <summary>
    /// Resets the free gift cooldown once the reward
    /// has been sent to the player.
    /// </summary>
    public void ResetFreeGiftCooldown()
    {
        // Record the claim time first so the next cooldown counts from now.
        TimeSpan cu_tsp = new TimeSpan(DateTime.UtcNow.Ticks);
        //Now set the current time span as our next endpoint.
        PlayerPrefs.SetString("LastFreeGiftTimeSpan", cu_tsp.TotalSeconds.ToString());

        int times = PlayerPrefs.GetInt("FreeGiftTime", 1);
        PlayerPrefs.SetInt("FreeGiftTime", times + 1);//times increased
    }

    /// <summary>
    /// Call this method when video played, set the value of isAvailableVideo_.
    /// </summary>
    /// <param name="isAvailable">isAvailable.</param>
    public void SetAvailableVideo(bool isAvailable)
    {
        isAvailableVideo_ = isAvailable;
    }

    /// <summary>
    /// Check whether the available video exists.
    /// </summary>
    public bool IsAvailableVideo()
    {
        return isAvailableVideo_;
    }
}
