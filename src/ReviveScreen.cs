/*
 * A revive prompt that counts down once per second from CountDown and closes itself when the count
 * runs out, then opens the complete-mission screen. The player can revive by paying coins or by
 * watching a video ad; both paths end in revive, which resets the camera, revives the game and
 * destroys this UI. Enabling the screen shifts the HUD to its game-over layout, and disabling or
 * destroying it shifts the HUD back. Banners for each revive option are shown only when that
 * option is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviveScreen : MonoBehaviour {

    /// <summary>
    /// Static, so it counts pay-coin clicks across every instance of the screen. The count is sent
    /// with each analytics event.
    /// </summary>
    private static int m_playCoinCount = 0;

    [SerializeField]
    private int CountDown = 10;

    [SerializeField]
    private Text TextCountdown;
    [SerializeField]
    private Text m_textReviveCoin;

    /// <summary>
    /// Set in OnEnable only when m_textReviveCoin is assigned. Otherwise it keeps its previous
    /// value, which is zero on the first enable.
    /// </summary>
    private int m_reviveCoin;

	private int count_;
    public GameObject coinBanner;
    public GameObject adBanner;

	void OnEnable () {

		count_ = CountDown;
		// The first tick comes one second after enabling; refreshText shows the starting count
		// straight away.
		Invoke ("_countdown", 1.0f);
		refreshText ();

        Global g = Singleton<GameManager>.Instance().GetGlobalComponent();
        if(g!=null)
        {
            g.SetAvailableVideo(Singleton<ADManager>.Instance().HasVideoAd());
        }

        //Revive Coin
        if (m_textReviveCoin)
        { 
            m_reviveCoin = Helper.GetGoldCoinsInGame();
            // The gold collected in this run is scaled and rounded up: 37 coins with a multiplier
            // of 1.5 gives 55.5, which becomes 56.
            m_reviveCoin = Mathf.CeilToInt(m_reviveCoin * Global.sGetMiscFloatValue("ReviveCostMultiplier"));
            m_textReviveCoin.text = Helper.GetCoinToShow(m_reviveCoin);
        }

        UIInfo gamePlay = SingletonBehaviour<UIManager>.Instance().GetComponentInChildren<UIInfo>();
        if(gamePlay != null)
        {
            gamePlay.ShiftHUDGameOver();
        }

        // check if there is a ad video:
        if (Singleton<ADManager>.Instance().HasVideoAd())
        {
            adBanner.SetActive(true);
        }
        else
        {
            adBanner.SetActive(false);
            StatisticsAnalytics.CustomEvent("NoAdVideo");
        }

        // check if there is enough gold coin:
        if (Helper.GetCoin() >= m_reviveCoin)
        {
            coinBanner.SetActive(true);
        }
        else
        {
            Debug.Log(">>>>> Not Enough Coin to Revive! ");

            coinBanner.SetActive(false);
        }
    }

    void OnDisable()
    {
        UIInfo gamePlay = SingletonBehaviour<UIManager>.Instance().GetComponentInChildren<UIInfo>();
        if(gamePlay != null)
        {
            gamePlay.ShiftHUDGamePlay();
        }
    }

    void OnDestroy()
    {
        UIInfo gamePlay = SingletonBehaviour<UIManager>.Instance().GetComponentInChildren<UIInfo>();
        if(gamePlay != null)
        {
            gamePlay.ShiftHUDGamePlay();
        }
    }

    /// <summary>
    /// Cancels the pending tick and runs one at once. That lowers the count by one and schedules
    /// the next tick a second later, or closes the screen if the count is already zero.
    /// </summary>
    public void FastDown() {
			
        CancelInvoke("_countdown");

		_countdown ();
    }

    /// <summary>
    /// Deducts the cost computed in OnEnable, records the purchase, then revives.
    /// </summary>
    public void PayCoin()
    {
        Helper.AddCoin(-m_reviveCoin);
        StatisticsAnalytics.Buy("revive", 1, m_reviveCoin);

        revive();
    }

    /// <summary>
    /// The countdown is cancelled before the ad shows, so the timer cannot close the screen during
    /// playback. With no ad available, nothing happens and the countdown goes on.
    /// </summary>
    public void WatchAD() 
	{
        if(Singleton<ADManager>.Instance().HasVideoAd())
        {
            CancelInvoke("_countdown");
            Singleton<ADManager>.Instance().ShowVideoAd(this, new Yodo1SDK.Callback(OnADDone));
        }
    }

    /// <summary>
    /// On failure only an error is logged. The countdown was cancelled in WatchAD and is not
    /// restarted here.
    /// </summary>
    private void OnADDone(string result)
    {
        string msg = string.Empty;
        if(ADManager.IsShowAdVideoFinished(result, out msg))
        {
            Debug.Log("ReviveScreen, show video is success!");
            revive();
        }
        else
        {
            Debug.LogError("ReviveScreen, show video is fail: " + msg);
        }
    }

    /// <summary>
    /// With CountDown at 10, the ticks show 9 down to 0 and the next tick closes the screen, about
    /// eleven seconds after enabling.
    /// </summary>
    void _countdown() {
		if (count_ > 0) {
			--count_;
			
			Invoke("_countdown", 1.0f);
			
			refreshText ();
		} else {

			SingletonBehaviour<UIManager>.Instance().DestroyUI(this.gameObject, false);
            UIMissions.ShowCompeleteMissionScreen();
		}
    }

	void refreshText() {
		if (TextCountdown != null) {
			this.TextCountdown.text = count_.ToString ();
		}
	}

    /// <summary>
    /// The flag is set after ReviveGameForNormal, and only when a game controller is found.
    /// </summary>
    void revive() {
        // reset camera
        CameraZoom camZ = Camera.main.GetComponent<CameraZoom>();
        if (camZ)
        {
            camZ.Reset();
        }
		GameController gc = Helper.GetGameController ();
		if(gc != null) {
			gc.ReviveGameForNormal ();
            gc.revivedUseCoinOrAD = true;
		}
		
        SingletonBehaviour<UIManager>.Instance().DestroyUI(this.gameObject, false);
    }
	private static int m_watchADCount = 0;
	
	 /// <summary>
	 /// The static counter goes up after the payment, and the analytics event carries the new
	 /// count.
	 /// </summary>
	 public void ClickBtnPayCoinInRevive()
    {
        PayCoin();

        ++m_playCoinCount;
        StatisticsAnalytics.CustomEvent("ReviveScreen_PayCoin", m_playCoinCount.ToString());
    }

    /// <summary>
    /// Counts clicks, including clicks when no ad is available and WatchAD does nothing.
    /// </summary>
    public void ClickBtnWatchADInRevive()
    {
        WatchAD();

		++m_watchADCount;
		StatisticsAnalytics.CustomEvent("ReviveScreen_WatchAD", m_watchADCount.ToString());
    }
}
