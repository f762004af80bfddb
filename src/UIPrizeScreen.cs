/*
 * Runs a free-gift prize screen. Each enable resets it to the unopened state. OpenGift rolls a
 * coin amount, credits and shows it, and plays the box, particle effect, robot death animation and
 * sound. The roll range depends on the PrizeType, which SetPrize must set before the gift is
 * opened: GAMEOVER reads an online "min,max" value with misc-data bounds as a fallback, and the
 * other two types read a second pair of misc-data keys. ShowResult then ends in one of three ways:
 * it closes at once, shows the notification consent popup once per Global, or goes through the
 * rating prompt to Notified, which closes the screen, informs the game-over UI and raises
 * OnCloseScreen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPrizeScreen : MonoBehaviour
{
    public enum PrizeType
    {
        GACHAMAXLEVEL,
        GAMEOVER,
        GETALLCAHRACTERS,
    }

    private const string ANI_NAME_IDLE = "idle";
    private const string ANI_NAME_DEAD = "characterdie";
    /// <summary>
    /// Misc-data keys for the coin range: the first pair serves GAMEOVER and is its fallback, and
    /// the second pair serves GACHAMAXLEVEL and GETALLCAHRACTERS.
    /// </summary>
    private const string NODE_NAME_MIN = "CoinFreePrizeMin";
    private const string NODE_NAME_MAX = "CoinFreePrizeMax";
    private const string XNODENAME_PRIZEMIN = "CoinMaxLevelMin";
    private const string XNODENAME_PRIZEMAX = "CoinMaxLevelMax";

    [SerializeField]
    private GameObject m_resultPop;
    [SerializeField]
    private Text m_coinNumber;
    [SerializeField]
    private Animator m_giftBox;
    [SerializeField]
    private ParticleSystem m_giftVfx;
    [SerializeField]
    private Button m_openBoxBtn;
    [SerializeField]
    private Button m_openBoxBtn_cake;
    [SerializeField]
    private Button m_playBtn;
    [SerializeField]
    private Text m_characterName;
    [SerializeField]
    private SkeletonAnimation m_robot;
    [SerializeField]
    private AudioClip m_soundCakeSplosion;
    [SerializeField]
    private AudioSource m_bgmPlayer;

    public delegate void ScreenClose();
    public event ScreenClose OnCloseScreen;

    /// <summary>
    /// Static, so these counts are shared by every instance and keep growing after each screen is
    /// destroyed; they number the confirm and cancel analytics events.
    /// </summary>
    static int m_confirmNotifyCount = 0;
    static int m_cancelNotifyCount = 0;

    /// <summary>
    /// Defaults to GAMEOVER, so a screen opened without SetPrize uses the online coin range.
    /// </summary>
    PrizeType _pt = PrizeType.GAMEOVER;

    /// <summary>
    /// Call before OpenGift and ShowResult, which both branch on _pt.
    /// </summary>
    public void SetPrize(PrizeType pt)
    {
        _pt = pt;
    }

    /// <summary>
    /// Init runs on every enable, so a re-enabled screen returns to its unopened state.
    /// </summary>
    void OnEnable()
    {
        Init();
    }

    void Init()
    {
        if (m_resultPop)
        {
            m_resultPop.SetActive(false);
        }

        if (m_giftBox)
        {
            m_giftBox.enabled = false;
        }

        if (m_openBoxBtn)
        {
            Animator animator_ = m_openBoxBtn.GetComponent<Animator>();
            animator_.SetTrigger("Flash");

            m_openBoxBtn.interactable = true;
        }

        if (m_openBoxBtn_cake)
        {
            m_openBoxBtn_cake.gameObject.SetActive(true);
            m_openBoxBtn_cake.interactable = true;
        }

        if (m_playBtn)
        {
            m_playBtn.gameObject.SetActive(false);
        }

        if (m_robot != null && m_robot.state != null)
        {
            m_robot.state.SetAnimation(0, ANI_NAME_IDLE, true);
        }
    }

    /// <summary>
    /// A null or empty name clears the label instead of leaving the previous text.
    /// </summary>
    public void SetCharacterName(string characterName = "")
    {
        if (m_characterName)
        {
            if (!string.IsNullOrEmpty(characterName))
            {
                m_characterName.text = characterName;
            }
            else
            {
                m_characterName.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Picks uniformly among the unlocked indexes and returns an empty string when the manager is
    /// missing or nothing is unlocked. Example: unlocked indexes [2, 5, 7] give Random.Range(0, 3),
    /// so each of the three names is equally likely.
    /// </summary>
    public string GetOneUnlockedCharacterName()
    {
        string characterName = string.Empty;

        CharacterManager cm = CharacterManager.Instance();
        if (cm == null)
        {
            return characterName;
        }

        List<int> unlockedIndexes = cm.GetUnlockedIndexes();
        if (unlockedIndexes == null || unlockedIndexes.Count < 1)
        {
            return characterName;
        }

        int randomIndex = unlockedIndexes[Random.Range(0, unlockedIndexes.Count)];
        characterName = cm.GetCharacterInfo(randomIndex).m_name;

        return characterName;
    }

    /// <summary>
    /// Hides both open buttons so the gift cannot be opened a second time from this screen, and
    /// brings up the play button in their place.
    /// </summary>
    public void OpenGift()
    {
        if (m_openBoxBtn)
        {
            m_openBoxBtn.gameObject.SetActive(false);
        }

        if (m_openBoxBtn_cake)
        {
            m_openBoxBtn_cake.gameObject.SetActive(false);
        }

        if (m_playBtn)
        {
            m_playBtn.gameObject.SetActive(true);
            m_playBtn.interactable = true;
        }

        if (m_coinNumber)
        {
            int giftMin = 0;
            int giftMax = 0;

            string nodeNameMin = NODE_NAME_MIN;
            string nodeNameMax = NODE_NAME_MAX;

            // Without a GameManager both bounds stay 0, and Random.Range(0, 0) gives 0 coins.
            if (GameManager.Instance() != null)
            {
                // Max-level and all-characters prizes switch to the second pair of misc-data keys
                // and skip the online value, leaving both bounds at 0 so the fallback below reads
                // them.
                if (_pt == PrizeType.GACHAMAXLEVEL || _pt == PrizeType.GETALLCAHRACTERS)
                {
                    nodeNameMax = XNODENAME_PRIZEMAX;
                    nodeNameMin = XNODENAME_PRIZEMIN;
                }

                else
                {
                    // The online value is read as "min,max". Parsing stops at the first failure
                    // and keeps what was already read: "30,abc" leaves giftMin 30 and giftMax 0,
                    // and because they are not both zero the misc-data fallback is skipped.
                    string tempStr3 = Yodo1SDK.OnlineValue("CoinFreePrize");
                    if (!string.IsNullOrEmpty(tempStr3))
                    {
                        try
                        {
                            string[] tempStrs = tempStr3.Split(',');
                            giftMin = int.Parse(tempStrs[0]);
                            giftMax = int.Parse(tempStrs[1]);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                // The misc-data fallback runs only when both bounds are still zero. That covers
                // the non-GAMEOVER types, an empty online value and a parse that failed on its
                // first part. TryParse writes 0 on failure.
                if (giftMin == 0 && giftMax == 0)
                {
                    string tempStr = Global.GetMiscData(nodeNameMin);
                    int.TryParse(tempStr, out giftMin);
                    tempStr = Global.GetMiscData(nodeNameMax);
                    int.TryParse(tempStr, out giftMax);
                }
            }

            int showCoinNumber = Random.Range(giftMin, giftMax);	// 最小，最大，包左闭右开

            // Coins are credited and reported only when a GameController exists; otherwise the
            // label still shows the rolled amount.
            if (GameController.Instance())
            {
                Helper.AddCoin(showCoinNumber);

                StatisticsAnalytics.Reward(showCoinNumber, 4);
            }

            m_coinNumber.text = showCoinNumber.ToString();
        }

        if (m_giftBox)
        {
            m_giftBox.enabled = true;
        }

        if (m_giftVfx)
        {
            m_giftVfx.Play(true);
        }

        if (m_robot != null && m_robot.state != null)
        {
            m_robot.state.SetAnimation(0, ANI_NAME_DEAD, true);
        }

        AudioManager.Instance().Play(m_soundCakeSplosion, this.transform);

        // analytics 이벤트 기록.
        int freeGiftTime = PlayerPrefs.GetInt("FreeGiftTime", 1);
        // Caps the count at 8. An unset key reads as 1, so event names run from GetGiftTimes_1 to
        // GetGiftTimes_8, and any higher count is folded into the last name.
        if (freeGiftTime >= 8)
        {
            freeGiftTime = 8;
        }
        StatisticsAnalytics.CustomEvent("GetGiftTimes_" + freeGiftTime);
    }

    /// <summary>
    /// Both gift button handlers run the same OpenGift and differ only in the analytics event they
    /// log.
    /// </summary>
    public void ClickBtnGetGift()
    {
        OpenGift();

        // analytics 이벤트 기록.
        StatisticsAnalytics.CustomEvent("GetGiftBtn");
    }

    public void ClickCakeGetGift()
    {
        OpenGift();

        // analytics 이벤트 기록.
        StatisticsAnalytics.CustomEvent("GetGiftCake");
    }

    /// <summary>
    /// The play button is disabled first so further taps cannot start a second close sequence.
    /// </summary>
    public void ShowResult()
    {
        if (m_playBtn)
        {
            m_playBtn.interactable = false;
        }

        // GETALLCAHRACTERS skips consent and rating and does not call the game-over UI. Destroy
        // takes effect at the end of the frame, so raising OnCloseScreen after it still runs.
        if (_pt == PrizeType.GETALLCAHRACTERS)
        {
            ClosePrizeScreen();
            if (this.OnCloseScreen != null)
            {
                this.OnCloseScreen();
            }
            return;
        }

        bool bAccepted = PlayerPrefsX.GetBool("AcceptFreePrizeNotification", false);
        if (bAccepted)
        {
            // GameRating is handed Notified to call later; when it returns false, Notified is
            // called directly so the screen still closes.
            if (!UIManager.Instance().GameRating(Notified))
            {
                Notified();
            }
        }
        else
        {
            // 이전에 체크가 아예 없는 상태
            Global global = GameManager.Instance().GetGlobalComponent();
            // With no Global component nothing else happens, and the screen stays open with its
            // play button disabled.
            if (global)
            {
                // 게임이 끝날때 체크를 한번 했다면 
                if (global.AskedForNotification)
                {
                    if (!UIManager.Instance().GameRating(Notified))
                    {
                        Notified();
                    }
                }
                else if (m_resultPop)
                {
                    // 딱 한번만 체크. 덜컥했다가 "Next"선택시 다시 선택 기회를 부여할 생각으로 만들었음
                    m_resultPop.SetActive(true);
                    // Setting the flag after the popup opens sends every later ShowResult on the
                    // same Global down the rating path.
                    global.AskedForNotification = true;
                }
            }
        }
    }

    /// <summary>
    /// Informs the game-over UI before destroying this screen.
    /// </summary>
    public void ClosePrizeScreenFromGameOver()
    {
        UIGameOver gameOverUI = UIManager.Instance().GameOver();
        if (gameOverUI != null)
        {
            gameOverUI.OnClosePrizeScreen();
        }
        ClosePrizeScreen();
    }

    public void ClosePrizeScreen()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Each path that closes through Notified runs the game-over hook before OnCloseScreen.
    /// </summary>
    public void Notified()
    {
        ClosePrizeScreenFromGameOver();

        if (this.OnCloseScreen != null)
        {
            this.OnCloseScreen();
        }
    }

    /// <summary>
    /// Both consent handlers store the choice, close through Notified and then log. The logging
    /// still runs because Destroy is deferred to the end of the frame.
    /// </summary>
    public void ClickBtnConfirmInPrizeScreen()
    {
        // 푸시통지용 바리어블 True(Mainmenu에서 체크해서 조건 달성시 아침에 알람보냄)
        PlayerPrefsX.SetBool("AcceptFreePrizeNotification", true);

        Notified();

        // analytics 이벤트 기록.
        m_confirmNotifyCount++;
        StatisticsAnalytics.CustomEvent("PrizeScreen_ConfirmRemind", m_confirmNotifyCount.ToString());
    }

    public void ClickBtnCancelInPrizeScreen()
    {
        // 푸시통지용 바리어블 False
        PlayerPrefsX.SetBool("AcceptFreePrizeNotification", false);

        Notified();

        // analytics 이벤트 기록.
        m_cancelNotifyCount++;
        StatisticsAnalytics.CustomEvent("PrizeScreen_CancelRemind", m_cancelNotifyCount.ToString());
    }
}
