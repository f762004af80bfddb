/*
 * Runs the revive offer. On enable it starts a one-second countdown from CountDown and prices a
 * coin revive at the in-game coins times a multiplier. It then shows the video-ad banner, or, when
 * there is no ad or recording is on, the coin banner only if the player can afford it. Each
 * _countdown tick reschedules itself until the count reaches zero; the next tick destroys the
 * screen and checks mission rewards. Paying coins or finishing an ad stops the countdown and calls
 * revive, which resets the camera zoom, revives the game and destroys the screen; an ad that does
 * not finish resumes the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReviveScreen : MonoBehaviour
{
    /// <summary>
    /// Starting number of seconds, copied into count_ on each enable.
    /// </summary>
    [SerializeField]
    private int CountDown = 10;		// 카운트다운
    [SerializeField]
    private Text TextCountdown;
    [SerializeField]
    private Text m_textReviveCoin;
    private int m_reviveCoin;
    [SerializeField]
    private AudioClip m_countdownSound;
    public GameObject coinBanner;
    public GameObject adBanner;

    /// <summary>
    /// Remaining seconds shown on screen; FastDown also uses it to set the pitch.
    /// </summary>
    int count_ = 0;

    // analytics 이벤트 기록.
    static int m_watchADCount = 0;
    /// <summary>
    /// Static, so these counters keep numbering the analytics events across screen instances.
    /// </summary>
    static int m_playCoinCount = 0;

    void OnEnable()
    {
        // 남은 시간만큼 UI표시 및 시간을 카운트 다운시켜줌
        GetComponent<AudioSource>().pitch = 1f;
        count_ = CountDown;  // 倒计时时间初始化
        Invoke("_countdown", 1f); // 倒计时消失
        refreshText();
        Global global = GameManager.Instance().GetGlobalComponent();
        if(global != null)
        {
            global.SetAvailableVideo(ADManager.Instance().HasVideoAd());
        }

        /***显示复活币数量 复活价格为局内金币乘以倍率*/
        if (m_textReviveCoin)
        {
            m_reviveCoin = Helper.GetGoldCoinsInGame();

            // The misc-data multiplier is the default, and an online value that parses replaces
            // it. The invariant culture makes a dot the decimal separator whatever the device
            // locale.
            float DetaCoin = Global.sGetMiscFloatValue("ReviveCostMultiplier");

            string tx_OnlineValule = Yodo1SDK.OnlineValue("ReviveCostMultiplier");
            if (!string.IsNullOrEmpty(tx_OnlineValule))
            {
                try
                {
                    DetaCoin = float.Parse(tx_OnlineValule, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                }
            }

            // Rounds up: 33 in-game coins at a multiplier of 1.5 give 49.5, so the price is 50.
            m_reviveCoin = Mathf.CeilToInt(m_reviveCoin * DetaCoin);

            m_textReviveCoin.text = Helper.GetCoinToShow(m_reviveCoin);
        }

        // UIInfo에서 키 표시 숨기기
        UIInfo info = SingletonBehaviour<UIManager>.Instance().GetComponentInChildren<UIInfo>();
        if (info != null)
            info.ShiftHUDGameOver();

        if (ADManager.Instance().HasVideoAd() && !Global.VideoRecording)    //有广告且非录屏状态时显示广告按钮并隐藏金币按钮
        {
            adBanner.SetActive(true);
            coinBanner.SetActive(false);
        }
        else
        {
            adBanner.SetActive(false);

            StatisticsAnalytics.CustomEvent("NoAdVideo");
            if (Helper.GetCoin() >= m_reviveCoin)
            {
                coinBanner.SetActive(true);
            }
            else
            {
                coinBanner.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        // Cancelling here stops a pending tick from running while the screen is disabled.
        CancelInvoke("_countdown");

        // UIInfo에서 키 표시 다시 활성화
        UIInfo info = SingletonBehaviour<UIManager>.Instance().GetComponentInChildren<UIInfo>();
        if (info != null)
            info.ShiftHUDGamePlay();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape goes through the game manager's back handling, whose callback speeds the
            // countdown up through FastDown.
            Singleton<GameManager>.Instance().BackFunction(5, () => 
            {
                FastDown();
            }
            );
        }
    }

    public void FastDown()
    {
        //倒计时音效-------------for 2.0
        AudioSource pitch = gameObject.GetComponent<AudioSource>();
        // Pitch rises one semitone for each elapsed second: at count_ 10 the factor is 1, and at
        // count_ 7 it is 1.05946^3, about 1.19.
        pitch.pitch = Mathf.Pow(1.05946f, 10 - count_);// 半音高度 1.05946f
        pitch.Play();
        // Each cancel-then-tick pair takes one second off and reschedules, so a press removes two
        // seconds. At count_ 1 the first tick reaches 0 and the second closes the screen.
        CancelInvoke("_countdown");
        _countdown();
        CancelInvoke("_countdown");
        _countdown();
    }

    // 코인을 내고 부활합니까?
    public void PayCoin()
    {
        Helper.AddCoin(-m_reviveCoin); // 코인을 소비한다.
        StatisticsAnalytics.Buy("revive", 1, m_reviveCoin);

        CancelInvoke("_countdown");

        revive(); // 부활함
    }

    // 광고를 볼 것인가?
    public void WatchAD()
    {
        // When no ad is ready nothing happens and the countdown keeps running.
        if (ADManager.Instance().HasVideoAd())	// 광고를 표시할 수 있는 상태라면,
        {
            // 카운트 다운 중지.
            CancelInvoke("_countdown");

            ADManager.Instance().ShowVideoAd(this, OnADDone);
        }
    }

    private void OnADDone(string result)
    {
        string message = string.Empty;
        // Any other result resumes the countdown one second later from the current count_.
        if (ADManager.IsShowAdVideoFinished(result, out message))
        {
            Debug.Log("ReviveScreen, show video is success!");
            revive();
        }
        else
        {
            // 카운트 다운 재개
            Invoke("_countdown", 1f);

            Debug.LogError("ReviveScreen, show video is fail: " + message);
        }

        // revive 에서 풀리지 않아 강제로 Setting 주입
        AudioListener.volume = Global.IsMuteMusic ? 0 : 1;
        // Listener volume and the global audio source both follow the mute setting, whether or not
        // the ad finished.
        GameManager.Instance().GetGlobal().GetComponent<AudioSource>().volume = Global.IsMuteMusic ? 0 : 1; // 인게임 전체 사운드
    }

    void _countdown()
    {
        // Each tick lowers count_ and schedules the next. Once it reads zero the screen is
        // destroyed and rewards are checked, so a start of 10 closes on the eleventh tick, about
        // 11 seconds in.
        if (count_ > 0)
        {
            // Label Update for CountDown(1sec)
            count_--;

            Invoke("_countdown", 1f);

            refreshText();
        }
        else
        {
            SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
            // 展示奖励币

            UIMissionRewardsScreen.CheckRewards();
        }
    }

    private void refreshText()
    {
        if (TextCountdown != null)
        {
            TextCountdown.text = count_.ToString();
        }
    }

    /// <summary>
    /// Camera zoom is reset before the game revives.
    /// </summary>
    private void revive()
    {
        // 카메라 줌 해제 (원상태로 바꾸어준다.)
        CameraZoom cz = Camera.main.GetComponent<CameraZoom>();
        if (cz)
        {
            cz.Reset();
        }

        // 부활
        GameController gameController = Helper.GetGameController();		
        if(gameController != null)
        {
            gameController.ReviveGameForNormal();
            gameController.revivedUseCoinOrAD = true;
        }

        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
    }

    public void ClickBtnPayCoinInRevive()
    {
        PayCoin();

        // analytics 이벤트 기록.
        m_playCoinCount++;
        StatisticsAnalytics.CustomEvent("ReviveScreen_PayCoin", m_playCoinCount.ToString());
    }

    public void ClickBtnWatchADInRevive()
    {
        WatchAD();

        // analytics 이벤트 기록.
        m_watchADCount++;
        StatisticsAnalytics.CustomEvent("ReviveScreen_WatchAD", m_watchADCount.ToString());
    }
}
