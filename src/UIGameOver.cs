/*
 * Drives the end-of-run results screen. On enable it picks which promotional banners to show,
 * writes the run's base, bonus and total scores into Global and reports them to missions. When
 * ScoreToUnlockRoom raises StartCoinsAnim, Update drains the collected copper, then silver, then
 * gold counts, flying pooled coin effects to the coin counter. When that drain ends and
 * onCoinsAnimOver has a listener, Update steps the score tally from BaseScore to BonusScore to
 * Finish, and FinishScoreAnimation completes the screen. Button handlers cover revive, play again,
 * sharing, rewarded video, the offer purchase and the character gacha, each also sending an
 * analytics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.Apple.ReplayKit;

/************************************
    Game Over UI 游戏結束
 */
public class UIGameOver : MonoBehaviour
{
    //取得獎勵角色 start
    [SerializeField]
    int m_btnWinCharacterCondition = 100;
    [SerializeField]
    int m_btnWinRoomCondition = 10;
    /// <summary>
    /// Divisor for the base-score tally rate in Init: with 1 second, a base score of 1000 is
    /// counted at 1000 points per second.
    /// </summary>
    const float TIME_FILL_PROGRESS_BAR = 1f;
    //金幣得獎動畫持續時間
    public const float TIME_COINS_ANIM_DURATION = 1f;

    //基本里程數動畫結束到剩餘里程數動畫開始的間隔
    public const float DELAY_AFTER_BASE_SCORE = 0.5f;
    //分數動畫跳幀數
    public const int SCORE_ANIMATION_FRAME_INTERVAL = 2;
    //分數動畫時間
    public const float SCORE_FLY_TIME = 0.5f;

    //金币跳幀數
    public const int COIN_ANIMATION_FRAME_INTERVAL = 3;
    public const float COIN_FLY_TIME = 0.4f;

    [SerializeField]
    GameObject banners;

    [SerializeField]
    GameObject scoreAnim;

    [SerializeField]
    GameObject snapshot;

    [SerializeField]
    private Image FreeGiftPanel;
    [SerializeField]
    private ParticleSystem PSCoins;
    [SerializeField]
    private Text CoinAmount;

    [SerializeField]
    private Image FImageBestScoreLabel;

    [SerializeField]
    private Text FTextBestScore;

    /// <summary>
    /// Stages of the score tally. Update only steps the tally in BaseScore and BonusScore; Wait is
    /// the idle state before StartScoreAnimation, and Finish ends stepping.
    /// </summary>
    public enum ScoreStatus : int
    {
        Wait = 0,
        BaseScore,
        BonusScore,
        Finish,
    };

    [SerializeField]
    public Text m_textLevelScore;

    // bonus
    [SerializeField]
    private Text TxtScoreBonus;

    // Coins
    [SerializeField]
    private Text m_textLevelCoinCount;

    // Win Character

    [SerializeField]
    private Button m_btnWinCharacter;

    [SerializeField]
    private GameObject m_btnWinCharacterSpotLight;

    [SerializeField]
    private Button m_btnWinRoom;

    [SerializeField]
    private Transform BannerFreeGift;

    [SerializeField]
    private Transform BannerGachaChar;

    [SerializeField]
    private Transform BannerIAPOffer;

    [SerializeField]
    private Transform BannerPromo;

    [SerializeField]
    private Transform BannerCharIcon;

    [SerializeField]
    private tk2dBaseSprite CharIcon;

    [SerializeField]
    private Transform BannerFreePrizeCD;

    [SerializeField]
    private Transform BannerFreePrizeAD;

    [SerializeField]
    private Transform LowerBannerPos;

    [SerializeField]
    private Transform UpperBannerPos;

    [SerializeField]
    private Button m_btnRevive;

    [SerializeField]
    private GameObject m_btnPlayAgain;

    [SerializeField]
    private GameObject m_btnShare;

    [SerializeField]
    private GameObject m_replayVideo;

    [SerializeField]
    private GameObject m_scoreGameObject;

    public AudioClip coin_lots;

    [SerializeField]
    ScoreToUnlockRoom ScriptScore;

    /// <summary>
    /// Set to BaseScore by StartScoreAnimation, advanced by UpdateScoreChange, and forced to Finish
    /// by StopScoreAnimation.
    /// </summary>
    [HideInInspector]
    public ScoreStatus currentScoreStatus;
    /// <summary>
    /// Running counts already shown for the base and bonus parts; Init resets them to zero, and
    /// UpdateScoreChange clamps them to Global.BaseScore and Global.BonusScore.
    /// </summary>
    int m_baseScore;
    int m_bonusScore;
    /// <summary>
    /// Base points per second for the tally, set in Init; the bonus stage reuses it at half speed.
    /// </summary>
    float m_scorePs;
    bool m_animSpeedUp;

    /// <summary>
    /// Coins per second for each metal during the coin drain, set in StartCoinsAnim from the counts
    /// collected in the run.
    /// </summary>
    float copperPs;
    float goldPs;
    float sliverPs;
    /// <summary>
    /// Subjects taken from SubjectManager in Awake; this screen registers OnCoinChanged and
    /// OnKeyChanged on them, and both handlers are empty.
    /// </summary>
    private CoinChangedSubject m_coinChangedSubject;
    private KeyChangedSubject m_keyChangedSubject;
    private Global sGlobal_;
    /// <summary>
    /// The offer chosen by setBannerIAPOffer; Buy reads its productId, so it stays default until an
    /// offer has been picked.
    /// </summary>
    ProductData.Product _currentOfferProduct;

    /// <summary>
    /// Info of the character used in the run, fetched in Init; its bonus number sets both the bonus
    /// score and the bonus percentage text.
    /// </summary>
    CharacterManager.CharacterInfo ci;

    /// <summary>
    /// isSendNotification limits the cooldown reminders to one batch per Init,
    /// isReceiveNotification caches the player's opt-in, and isSendEvent guards the coin analytics
    /// in StartCoinsAnim.
    /// </summary>
    bool isReceiveNotification;
    bool isSendNotification;
    bool isSendEvent;
    UIInfo uiInfo = null;

    /// <summary>
    /// Raised when the coin drain reaches zero; the score tally is started only when this event has
    /// a subscriber.
    /// </summary>
    public event DelegateVV onCoinsAnimOver;

    /// <summary>
    /// One-time setup: subscribes to the coin and key subjects, caches Global, and points the
    /// parent canvas at the main camera so the popup renders in camera space.
    /// </summary>
    private void Awake()
    {
        m_coinChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinChangedSubject>();
        m_keyChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<KeyChangedSubject>();

        m_coinChangedSubject.OnNotify += OnCoinChanged;
        m_keyChangedSubject.OnNotify += OnKeyChanged;

        sGlobal_ = Singleton<GameManager>.Instance().GetGlobalComponent();

        Canvas canvasUIPopup = GetComponentInParent<Canvas>();
        if (canvasUIPopup != null)
        {
            canvasUIPopup.worldCamera = Camera.main;
        }

        // The tutorial spotlight is only prepared while the regular tutorial steps are unfinished;
        // CheckAvaliableOptions later schedules ShowSpotLight for it.
        if(!TutorialManager.IsRegularStepEnd)
        {
            AddSpotLight();
        }
        // Cached here because Init, which runs from OnEnable after Awake, calls Init on it.
        textLevelCoinShow = m_textLevelCoinCount.GetComponent<UIGameOverCoinShow>();
    }
    /// <summary>
    /// Kept so ClickBtnWinCharacter can reopen the same gacha UI instead of loading another.
    /// </summary>
    UIGachaCharacter m_gachaChar;

    /// <summary>
    /// Refreshes the video-ad flag before CheckAvaliableOptions, because that method reads ad
    /// availability when choosing banners.
    /// </summary>
    private void OnEnable()
    {
        Global global = Singleton<GameManager>.Instance().GetGlobalComponent();

        if(global != null)
        {
            global.SetAvailableVideo(Singleton<ADManager>.Instance().HasVideoAd());
        }

        // Banners are chosen before Init computes the scores; the two steps share no state.
        CheckAvaliableOptions();
        Init();

        uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();

        if (uiInfo != null)
        {
            // Pausing is turned off while the results screen is up.
            uiInfo.EnablePause( false );
        }

        m_replayVideo.SetActive(false);

    }

    /// <summary>
    /// Resets the tally state and computes the final scores. Example: a distance of 1000 with a
    /// character bonus number of 15 gives BaseScore 1000, BonusScore CeilToInt(1000 × 0.15) = 150
    /// and TotalScore 1150.
    /// </summary>
    void Init()
    {
        m_baseScore = 0;
        m_bonusScore = 0;

        m_animSpeedUp = false;
        isSendNotification = false;
        // Zero marks that the finish delay of a stage has not started yet; UpdateScoreChange
        // stores Time.time here when the stage's count is reached.
        baseScoreFinishTime = 0;
        bonusScoreFinishTime = 0;
        
        ci = Singleton<CharacterManager>.Instance().GetCharacterInfo(SingletonBehaviour<GameController>.Instance().GetCharacter().GetCharacterID());

        float bonusNumber = ci.GetBonusNumber();

        // calculate the result as soon as the gameover UI is enabled.
        // 一顯示的時候opening self score and its bonus.
        int tempScore = SingletonBehaviour<GameController>.Instance().GetDistance();//distance;
        // The score is the distance run, read once here so the numbers stay fixed while the screen
        // animates.
        Global.BaseScore = tempScore;

        // The bonus number is a percentage, hence the 0.01 factor; CeilToInt rounds any fraction
        // up, so 101 × 5% = 5.05 becomes 6.
        Global.BonusScore = Mathf.CeilToInt(tempScore * (bonusNumber * 0.01f));
        Global.TotalScore = Global.BaseScore + Global.BonusScore;
      
        // Example: a BaseScore of 1000 over 1 second gives 1000 points per second for
        // UpdateScoreChange.
        m_scorePs = Global.BaseScore / TIME_FILL_PROGRESS_BAR;

        if (m_textLevelScore != null)
        {
            m_textLevelScore.text = "0";
        }

        if (m_textLevelCoinCount != null)
        {
            m_textLevelCoinCount.text = "0";
            // The coin counter text and its UIGameOverCoinShow helper both start from zero before
            // the drain adds to them.
            textLevelCoinShow.Init();
        }

        // StartCoinsAnim removes itself from this static event the first time it runs, so each
        // subscription starts the coin drain at most once.
        ScoreToUnlockRoom.StartCoinsAnim += StartCoinsAnim;

        if (TxtScoreBonus != null)
        {
            TxtScoreBonus.text = "0%";
        }


        // Missions receive the total score including the bonus, and one finished run.
        MissionManager.OnEvent(MissionEvent.GetScore, Global.TotalScore);//全局使用
        MissionManager.OnEvent(MissionEvent.RunEnd, 1);

        // Shows the character's icon in its currently selected skin on the character banner.
        int cid = SingletonBehaviour<GameController>.Instance().GetCharacter().GetCharacterID();
        int skinIndex = Singleton<CharacterManager>.Instance().GetCharacterInfo(cid).SelectedSkinIndex;
        CharIcon.SetSprite(Singleton<CharacterManager>.Instance().GetCharacterInfo(cid).SkinIcons[skinIndex]);
    }

    /// <summary>
    /// Chooses the banners for this game over. Group one holds the gacha banner when the player can
    /// afford it, the free gift or its cooldown banner, and the ad banner when a video is ready.
    /// Group two holds the offer banner. One group is then drawn at random, and tutorial stages can
    /// override the choice.
    /// </summary>
    void CheckAvaliableOptions()
    {
        //初始化所有可以顯示的banners
        List<Transform> icanshowBanner1 = new List<Transform>();
        icanshowBanner1.Clear();
        List<Transform> icanshowBanner2 = new List<Transform>();
        icanshowBanner2.Clear();

        if(BannerCharIcon != null)
        {
            BannerCharIcon.gameObject.SetActive(false);
        }

        if (BannerGachaChar != null)
        {
            BannerGachaChar.gameObject.SetActive(false);
            Global global = Singleton<GameManager>.Instance().GetGlobalComponent();
            if (global != null)
            {
                string sealString = string.Empty;
                // The gacha cost comes from the online config value first and falls back to misc
                // data when that is empty; the parsed value is stored in
                // Global.CHARACTER_GACHA_COST.
                string config = Yodo1SDK.OnlineValue("CharacterGachaCost");
                if (!string.IsNullOrEmpty(config))
                {
                    sealString = config;
                }
                if (string.IsNullOrEmpty(sealString))
                {
                    sealString = Global.GetMiscData("CharacterGachaCost");
                }

                // If the cost does not parse as an int, the gacha banner is left out of the
                // candidates.
                if (int.TryParse(sealString, out Global.CHARACTER_GACHA_COST))
                {
                    if (Helper.GetCoin() >= Global.CHARACTER_GACHA_COST)//全球数据
                    {
                        icanshowBanner1.Add(BannerGachaChar);
                    }
                }
            }
        }

        // Both the ready gift banner and its cooldown variant are only considered when the
        // cooldown banner exists.
        if(BannerFreePrizeCD != null)
        {
            BannerFreePrizeCD.gameObject.SetActive(false);
            Global global = Singleton<GameManager>.Instance().GetGlobalComponent();
            if(global != null)
            {
                if(global.IsGiftCooldownCompeleted())
                {
                    icanshowBanner1.Add(BannerFreeGift);
                }
                else
                {
                    if (BannerFreePrizeCD != null)
                        icanshowBanner1.Add(BannerFreePrizeCD);
                }
            }
        }

        // Restores the ad banner to its unclaimed look, because CloseFreeGiftMask disables its
        // button and changes its text after a reward.
        if(BannerFreePrizeAD != null)
        {
            BannerFreePrizeAD.gameObject.SetActive(false);
            Button btn = BannerFreePrizeAD.GetComponent<Button>();
            if (btn != null)
            {
                btn.interactable = true;
            }
            Transform tsGreenButton = BannerFreePrizeAD.FindChild("button");
            if (tsGreenButton != null)
            {
                tsGreenButton.transform.gameObject.SetActive(true);
            }
            Transform tsBannerText = BannerFreePrizeAD.FindChild("Text");
            if (tsBannerText != null)
            {
                Text text = tsBannerText.GetComponent<Text>();
                if (text != null)
                {
                    text.text = TextHelper.Text("TXT_WATCH_AD_GIFT");
                }
            }
            // The ad banner is only a candidate when a video ad is ready now.
            if (Singleton<ADManager>.Instance().HasVideoAd())
            {
                icanshowBanner1.Add(BannerFreePrizeAD);
            }
        }

        if (BannerPromo != null)
        {
            BannerPromo.gameObject.SetActive(false);
            
        }

        if (BannerFreeGift != null)
        {
            BannerFreeGift.gameObject.SetActive(false);
        }

        if (BannerIAPOffer != null)
        {
            BannerIAPOffer.gameObject.SetActive(false);

            NetworkManager networkManager = SingletonBehaviour<NetworkManager>.Instance();
            // The offer banner is only added while group two is empty.
            if (icanshowBanner2.Count == 0)
            {
                icanshowBanner2.Add( BannerIAPOffer );
            }
        }

        //如果两个banner 位置都有就随机选一个
        List<Transform> finalList = null;
        // When both groups have candidates, group two wins with probability 0.5, or 0.3 if the
        // free gift is ready. Example: with the gift ready, a roll of 0.25 picks the offer and a
        // roll of 0.6 picks group one.
        if(icanshowBanner1.Count > 0 && icanshowBanner2.Count > 0)
        {
            float percent2 = 0.5f;
            if (icanshowBanner1.Contains(BannerFreeGift))
            {
                percent2 = 0.3f;
            }
            if (UnityEngine.Random.Range(0.0f, 1.0f) < percent2)
                finalList = icanshowBanner2;
            else
                finalList = icanshowBanner1;
        }
        else
        {
            // At most one group is non-empty here, so at most one of these assignments runs.
            if (icanshowBanner1.Count > 0)
                finalList = icanshowBanner1;
            if (icanshowBanner2.Count > 0)
                finalList = icanshowBanner2;
        }

        // 随机选择一个到两个横幅
        List<Transform> banners = new List<Transform>();
        banners.Clear();
        if (finalList != null)
        {
            // From group two, one banner is taken at random.
            if (finalList == icanshowBanner2)
            {
                if (finalList.Count > 0)
                    banners.Add(finalList[Random.Range(0, finalList.Count)]);
            }
            else if (finalList == icanshowBanner1)
            {
                // From group one, up to two banners are taken. Each pass gives the gacha banner a
                // 70% chance to be taken first, then takes a random remaining one. Example: with
                // gacha, gift and ad and a roll of 0.4, gacha is taken, then one of gift or ad.
                while (finalList.Count > 0)
                {
                    if (banners.Count < 2)
                    {
                        if (finalList.Contains(BannerGachaChar))
                        {
                            float percentGacha = 0.7f;
                            if (UnityEngine.Random.Range(0.0f, 1.0f) < percentGacha)
                            {
                                banners.Add(BannerGachaChar);
                                finalList.Remove(BannerGachaChar);
                            }
                        }
                        // Stops once two banners are picked, so the random pick below never adds a
                        // third.
                        if (banners.Count > 1)
                        {
                            break;
                        }
                        if (finalList.Count > 0)
                        {
                            int index = Random.Range(0, finalList.Count);
                            banners.Add(finalList[index]);
                            finalList.RemoveAt(index);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // The score bar is shown only once the make-minion tutorial step is done;
        // UpdateScoreChange writes plain text instead while it is hidden.
        if(m_scoreGameObject)
        {
            m_scoreGameObject.SetActive(TutorialManager.IsMakeMinion);
        }

        // Tutorial overrides only apply when at least one banner was chosen.
        if (banners.Count > 0)
        {
            // Before the make-minion step, only the gacha banner is shown, with the spotlight on
            // it 0.8 seconds later.
            if (!TutorialManager.IsMakeMinion)
            {
                //init first time
                banners.Clear();
                banners.Add(BannerGachaChar);

                if (!TutorialManager.IsMakeMinion)
                {
                    Invoke("ShowSpotLight", 0.8f);
                }

            }
            else if (!TutorialManager.IsGetFreeGift && TutorialManager.IsTeachWakeUpCharacter)
            {
                //make mionion 
                banners.Clear();
                // After the wake-up lesson and before the gift is claimed, only the free gift
                // banner shows and play again is hidden, so the player takes the gift first.
                banners.Add(BannerFreeGift);
                m_btnPlayAgain.SetActive(false);
            }

            setBanners(banners);
        }

        // Play again is only shown after the free gift has been claimed and the make-minion step
        // is done.
        bool isNeedPlayAgainButton = TutorialManager.IsGetFreeGift && TutorialManager.IsMakeMinion;
        if (m_btnPlayAgain)
        {
            m_btnPlayAgain.SetActive(isNeedPlayAgainButton);
        }
        
    }

    /// <summary>
    /// Fills the offer banner's description, price and picture from a product picked at random from
    /// a local list; it returns early while that list is empty.
    /// </summary>
    void setBannerIAPOffer()
    {
        if (BannerIAPOffer == null)
            return;

        List<ProductData.Product> availableProducts = new List<ProductData.Product>();

        if (availableProducts.Count == 0)
        {
            return;
        }

        // Random.Range with ints excludes its upper bound, so the index always falls within the
        // list.
        _currentOfferProduct = availableProducts[Random.Range(0, availableProducts.Count)];

        Transform tsDesc = BannerIAPOffer.FindChild("desc");
        if (tsDesc != null)
        {
            Text txtDesc = tsDesc.GetComponent<Text>();
            if (txtDesc != null)
            {
                txtDesc.text = _currentOfferProduct.description;
            }
        }

        Transform tsPrice = BannerIAPOffer.FindChild("price");
        if (tsPrice != null)
        {
            Text txtPrice = tsPrice.GetComponent<Text>();
            if (txtPrice != null)
            {
                txtPrice.text = _currentOfferProduct.formattedPrice;
            }
        }

        Transform tsPicture = BannerIAPOffer.FindChild("picture");
        if (tsPicture != null)
        {
            Image picture = tsPicture.GetComponent<Image>();
            if (picture != null)
            {
                // The picture is loaded from Resources by the reference found for the product id.
                string pictureRef = ProductData.FindPictureRef(_currentOfferProduct.productId);
                picture.overrideSprite = Resources.Load(pictureRef, typeof(Sprite)) as Sprite;
            }
        }
    }

    //显示banners
    void setBanners(List<Transform> banners)
    {
        // Enables each chosen banner and its first child button. With two banners, the first goes
        // to the lower slot and the second to the upper slot.
        if (banners == null) return;
        if (banners.Count <= 0) return;

        foreach (Transform banner in banners)
        {
            banner.gameObject.SetActive(true);
            Button topButton = banner.GetComponentInChildren<Button>();
            if (topButton != null)
            {
                topButton.interactable = true;
            }
            // The offer banner is filled with product details only when it is actually shown.
            if (banner == BannerIAPOffer)
            {
                setBannerIAPOffer();
            }
        }

        if (banners.Count == 2)
        {
            Transform banner1 = banners[0];
            Transform banner2 = banners[1];
            banner1.position = LowerBannerPos.position;
            banner2.position = UpperBannerPos.position;
        }
    }

    /// <summary>
    /// Passes the start request to ScoreToUnlockRoom, which raises StartCoinsAnim later to begin
    /// the coin drain.
    /// </summary>
    public void StartAnimation()
    {
        if(ScriptScore != null)
        {
            ScriptScore.StartAnimation();
        }
    }

    /// <summary>
    /// Starts the coin drain from the copper, silver and gold collected in the run. Example: 30
    /// copper gives copperPs = 30 / 1 × 3 = 90 per second. The factor 3 offsets CoinsAnimUpdate
    /// acting only on every third frame, so each metal drains in about TIME_COINS_ANIM_DURATION.
    /// </summary>
    void StartCoinsAnim()
    {
        // Unsubscribes first so a later raise of the static event cannot restart this drain.
        ScoreToUnlockRoom.StartCoinsAnim -= StartCoinsAnim;
        isSendEvent = false;
        m_coinsAnimStart = true;
        copperShown = Helper.GetCopperInGame();
        sliverShown = Helper.GetSliverInGame();
        goldShown = Helper.GetGoldInGame();
        totalCoinsShown = 0;

        copperPs = copperShown / TIME_COINS_ANIM_DURATION * 3;
        sliverPs = sliverShown / TIME_COINS_ANIM_DURATION * 3;
        goldPs = goldShown / TIME_COINS_ANIM_DURATION * 3;

        // isSendEvent is cleared just above, so these analytics events are sent on each call.
        if (!isSendEvent)
        {
            StatisticsAnalytics.CustomEvent("Get_Copper", copperShown.ToString());
            StatisticsAnalytics.CustomEvent("Get_Sliver", sliverShown.ToString());
            StatisticsAnalytics.CustomEvent("Get_Gold", goldShown.ToString());
            StatisticsAnalytics.CustomEvent("Get_TotalCoins", Helper.GetGoldCoinsInGame().ToString());

            isSendEvent = true;
        }

    }

    /// <summary>
    /// Coins still to be drained for each metal; they count down toward zero, and totalCoinsShown
    /// is the gold-equivalent value already counted.
    /// </summary>
    float copperShown;
    float sliverShown;
    float goldShown;
    float totalCoinsShown;

    private UIGameOverCoinShow textLevelCoinShow;
    /// <summary>
    /// Runs from Update while the drain is active, but only acts on every third frame. Example at
    /// 60 fps: with 90 copper per second, each acting frame removes 90 × 0.0167 ≈ 1.5 and launches
    /// a copper effect worth CeilToInt(1.5) = 2.
    /// </summary>
    void CoinsAnimUpdate()
    {
        if (Time.frameCount % COIN_ANIMATION_FRAME_INTERVAL == 0)
        {
            float copperAdd = copperPs * Time.deltaTime;
            copperShown -= copperAdd;

            // An effect is launched only while some of this metal remains, so the frame that
            // crosses zero adds none.
            if (copperShown >= 0 && copperAdd > 0)
            {
                CoinEffect(Mathf.CeilToInt(copperAdd), 3);
            }
            // Silver starts only after copper reaches zero, and gold after both, so the metals fly
            // one after another.
            if (copperShown <= 0)
            {
                float sliverAdd = sliverPs * Time.deltaTime;
                sliverShown -= sliverAdd;
                if (sliverShown >= 0 && sliverAdd > 0)
                {
                    CoinEffect(Mathf.CeilToInt(sliverAdd), 2);
                }
            }
            if (copperShown <= 0 && sliverShown <= 0)
            {
                float goldAdd = goldPs * Time.deltaTime;
                goldShown -= goldAdd;
                if (goldShown >= 0 && goldAdd > 0)
                {
                    CoinEffect(Mathf.CeilToInt(goldAdd), 1);
                }
            }

            // Negative leftovers are clamped to zero before the end check and the display.
            int copperShownInt = (int)Mathf.Max(0, copperShown);
            int sliverShownInt = (int)Mathf.Max(0, sliverShown);
            int goldShownInt = (int)Mathf.Max(0, goldShown);
            // OR of non-negative ints is zero only when all three are zero, so this is the end of
            // the drain.
            if ((copperShownInt | sliverShownInt | goldShownInt) == 0)
            {
                m_coinsAnimStart = false;
                // StartScoreAnimation is called inside this check, so the score tally only starts
                // when onCoinsAnimOver has a listener.
                if (onCoinsAnimOver != null)
                {
                    onCoinsAnimOver();
                    StartScoreAnimation();
                }
                // On completion the counter snaps to the exact in-game gold total, removing
                // rounding drift from the running estimate.
                totalCoinsShown = Helper.GetGoldCoinsInGame();
            }
            else
            {
                // Converts what has been drained so far into gold value with each metal's rate,
                // rounded up. Example: 20 of 30 copper drained, nothing else, gives CeilToInt(20 ×
                // COPPER_RATE_GOLD).
                totalCoinsShown = Mathf.CeilToInt((Helper.GetCopperInGame() - copperShownInt) * CoinsInGame.COPPER_RATE_GOLD + (Helper.GetSliverInGame() - sliverShownInt) * CoinsInGame.SLIVER_RATE_GOLD + (Helper.GetGoldInGame() - goldShownInt) * CoinsInGame.GOLD_RATE_GOLD);
            }
            if (m_textLevelCoinCount != null)
            {
                textLevelCoinShow.ShowScore(totalCoinsShown);
            }

            // The info bar shows the per-metal amounts still left to count down.
            SingletonBehaviour<UIManager>.Instance().InfoUI().SetGoldValue(goldShownInt);
            SingletonBehaviour<UIManager>.Instance().InfoUI().SetSliverValue(sliverShownInt);
            SingletonBehaviour<UIManager>.Instance().InfoUI().SetCopperValue(copperShownInt);
        }
    }

    /// <summary>
    /// Begins the base stage; from here Update calls UpdateScoreChange every frame until the status
    /// leaves BaseScore and BonusScore.
    /// </summary>
    public void StartScoreAnimation()
    {
        currentScoreStatus = ScoreStatus.BaseScore;
        if (ScriptScore != null)
        {
            ScriptScore.StartScoreAnimation();
        }
    }

    /// <summary>
    /// Steps the tally on every second frame. The base stage counts up to Global.BaseScore, waits
    /// DELAY_AFTER_BASE_SCORE if there is a bonus, then the bonus stage counts at half speed, waits
    /// again and reaches Finish.
    /// </summary>
    public void UpdateScoreChange()
    {
        int value = 0;
        if (Time.frameCount % SCORE_ANIMATION_FRAME_INTERVAL == 0)
        {
            switch (currentScoreStatus)
            {
                case ScoreStatus.BaseScore:
                    // Step size covers the two frames since the last step and is at least 1.
                    // Example: 1000 per second × 0.0167 s × 2 = 33 points.
                    value = Mathf.Max(1, (int)(m_scorePs * Time.deltaTime * SCORE_ANIMATION_FRAME_INTERVAL));
                    // Clamped to what remains, so the last step is exact and later steps are 0.
                    value = Mathf.Min(value, Global.BaseScore - m_baseScore);
                    m_baseScore += value;
                    m_baseScore = Mathf.Min(Global.BaseScore, m_baseScore);

                    if (uiInfo != null)
                        uiInfo.GameOverScoreChange(Global.BaseScore - m_baseScore);
                    // When the base count is complete, the delay clock starts; the bonus stage
                    // begins after 0.5 seconds, or on the next step if there is no bonus.
                    if (m_baseScore == Global.BaseScore)
                    {
                        if (m_animSpeedUp)//播放加速動畫
                        {
                            currentScoreStatus = ScoreStatus.BonusScore;
                            BannerCharIcon.gameObject.SetActive(true);
                        }
                        else
                        {
                            // The first completed step records the time; later steps compare
                            // against it.
                            if (baseScoreFinishTime == 0)
                            {
                                baseScoreFinishTime = Time.time;
                            }
                            else if (Global.BonusScore > 0)
                            {
                                // Example: finished at t = 10.0; at t = 10.4 it keeps waiting, and
                                // at t = 10.6 it moves to the bonus stage and shows the character
                                // banner.
                                if (baseScoreFinishTime < Time.time - DELAY_AFTER_BASE_SCORE)
                                {
                                    currentScoreStatus = ScoreStatus.BonusScore;
                                    BannerCharIcon.gameObject.SetActive(true);
                                }
                            }
                            else//若沒有Bonus，直接結束分數動畫
                            {
                                // Without a bonus the stage still passes through BonusScore; that
                                // stage then completes immediately because its target is 0.
                                currentScoreStatus = ScoreStatus.BonusScore;
                                BannerCharIcon.gameObject.SetActive(true);
                            }
                        }
                    }
                    // A value of 0 after the target is reached launches no effect.
                    if (value > 0 && ScriptScore != null && !m_animSpeedUp)
                    {
                        // With the score bar visible, ScoreToUnlockRoom shows the points; without
                        // it the score text is incremented directly.
                        if(m_scoreGameObject.activeSelf)
                        {
                            ScriptScore.ScoreEffect(value, true);
                        }
                        else
                        {
                            // This relies on the text holding an integer, which Init ensures by
                            // setting it to "0".
                            m_textLevelScore.text = (int.Parse(m_textLevelScore.text)+value).ToString();
                        }

                    }

                    break;

                case ScoreStatus.BonusScore:
                    // Bonus steps are half the base step size, still at least 1. Example: 33 base
                    // becomes 16 bonus.
                    value = Mathf.Max(1, (int)(m_scorePs * Time.deltaTime * SCORE_ANIMATION_FRAME_INTERVAL * 0.5f));
                    value = Mathf.Min(value, Global.BonusScore - m_bonusScore);
                    m_bonusScore += value;
                    m_bonusScore = Mathf.Min(Global.BonusScore, m_bonusScore);

                    // Same finish rule as the base stage: record the time, then move to Finish
                    // once 0.5 seconds have passed.
                    if (m_bonusScore == Global.BonusScore)
                    {
                        if (m_animSpeedUp)
                        {
                            currentScoreStatus = ScoreStatus.Finish;
                        }
                        else
                        {
                            if (bonusScoreFinishTime == 0)
                            {
                                bonusScoreFinishTime = Time.time;
                            }
                            else if (bonusScoreFinishTime < Time.time - DELAY_AFTER_BASE_SCORE)
                            {
                                currentScoreStatus = ScoreStatus.Finish;
                            }
                        }

                    }
                    // Bonus effects are only sent while the score bar is visible; with it hidden,
                    // only the percentage text below shows progress.
                    if (value > 0 && ScriptScore != null && m_scoreGameObject.activeSelf && !m_animSpeedUp)
                    {
                        ScriptScore.ScoreEffect(value, false);
                    }
                    break;
            }

            // Guarded against a zero bonus, which would divide by zero.
            if (Global.BonusScore > 0)
            {
                // Shows how much of the bonus percentage has been counted. Example: bonus number
                // 15, 75 of 150 counted gives CeilToInt(7.5) = 8%.
                TxtScoreBonus.text = Mathf.CeilToInt((float)ci.GetBonusNumber() * (float)m_bonusScore / Global.BonusScore) + "%";
            }

            // With the score bar hidden no score effect reaches ScoreToUnlockRoom, whose end check
            // would call this, so the tally finishes here.
            if (currentScoreStatus == ScoreStatus.Finish && !m_scoreGameObject.activeSelf)
            {
                FinishScoreAnimation();
            }
        }
    }

    /// <summary>
    /// Jumping to Finish stops Update from stepping the tally further.
    /// </summary>
    public void StopScoreAnimation()
    {
        currentScoreStatus = ScoreStatus.Finish;
    }

    public void SpeedUpScoreAnimation()
    {
    }

    /// <summary>
    /// Only acts once the tally has reached Finish; earlier calls do nothing.
    /// </summary>
    public void FinishScoreAnimation()
    {
        if (currentScoreStatus == ScoreStatus.Finish)
        {
            if (ScriptScore != null)
            {
                ScriptScore.FinishScoreAnimation();
            }

            // Interstitial ads are only shown after the regular tutorial steps.
            if(TutorialManager.IsRegularStepEnd)
            {
                Singleton<ADManager>.Instance().ShowInterstitialAd();
            }

            // The replay button appears only when the run was recorded and ReplayKit is supported;
            // in that case the recording status indicator is hidden.
            if (Global.VideoRecording && ReplayKit.IsSupported())
            {
                UIInfo uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();
                if (uiInfo)
                {
                    uiInfo.HideVideoStatus(true);

                    m_replayVideo.SetActive(true);
                }

            }
            else
            {
                m_replayVideo.SetActive(false);
            }

            // The bonus label pulses only when a bonus was earned.
            if(Global.BonusScore > 0 && TxtScoreBonus != null)
            {
                TxtScoreBonus.GetComponent<Animator>().Play("ScoreBonusPingPong");
            }
        }
    }

    [SerializeField]
    AudioClip coinCreatedAudio;
    /// <summary>
    /// Launches one flying coin worth value from the start point of its metal to the coin counter.
    /// Types other than silver and gold start from the copper point; SaveCoinEffect runs when the
    /// flight ends.
    /// </summary>
    public void CoinEffect(int value, int type)
    {
        Vector3 coinEffectPos = copperPos.position;
        if (type == (int)Coins.eCoinType.SILVER)
        {
            coinEffectPos = sliverPos.position;
        }
        else if (type == (int)Coins.eCoinType.GOLD)
        {
            coinEffectPos = goldPos.position;
        }
        Vector3 coinTextPos = m_textLevelCoinCount.transform.position;

        // Reuses a pooled effect when possible.
        GameObject go = GetCoinEffect(type);
        UIGameOverCoinEffect ce = go.GetComponent<UIGameOverCoinEffect>();
        ce.value = value;
        ce.type = type;
        ce.Move(coinEffectPos, coinTextPos, SaveCoinEffect);
    }

    /// <summary>
    /// One pool per metal, filled by SaveCoinEffect and drained by GetCoinEffect; each is created
    /// on first use.
    /// </summary>
    public Queue tempCopperEffects;
    public Queue tempSliverEffects;
    public Queue tempGoldEffects;
    public Queue tempScoreFXs;

    /// <summary>
    /// Takes an effect of the given metal from its pool, or instantiates a new one under the
    /// CoinEffect child at scale 30, then activates it and plays the spawn sound.
    /// </summary>
    private GameObject GetCoinEffect(int type)
    {
        GameObject go = null;
        switch (type)
        {
            case (int)(Coins.eCoinType.GOLD):
                if (tempGoldEffects == null)
                {
                    tempGoldEffects = new Queue();
                }
                if (tempGoldEffects.Count > 0)
                {
                    go = tempGoldEffects.Dequeue() as GameObject;
                }
                else
                {
                    go = GameObject.Instantiate(goldEffect) as GameObject;
                    go.transform.parent = transform.FindChild("CoinEffect");
                    go.transform.localScale = Vector3.one * 30;
                }
                break;
            case (int)(Coins.eCoinType.SILVER):
                if (tempSliverEffects == null)
                {
                    tempSliverEffects = new Queue();
                }
                if (tempSliverEffects.Count > 0)
                {
                    go = tempSliverEffects.Dequeue() as GameObject;
                }
                else
                {
                    go = GameObject.Instantiate(sliverEffect) as GameObject;
                    go.transform.parent = transform.FindChild("CoinEffect");
                    go.transform.localScale = Vector3.one * 30;
                }
                break;
            case (int)(Coins.eCoinType.COPPER):
                if (tempCopperEffects == null)
                {
                    tempCopperEffects = new Queue();
                }
                if (tempCopperEffects.Count > 0)
                {
                    go = tempCopperEffects.Dequeue() as GameObject;
                }
                else
                {
                    go = GameObject.Instantiate(copperEffect) as GameObject;
                    go.transform.parent = transform.FindChild("CoinEffect");
                    go.transform.localScale = Vector3.one * 30;
                }
                break;
        }
        // A type that matches no metal leaves go null.
        go.gameObject.SetActive(true);
        SingletonBehaviour<AudioManager>.Instance().Play(coinCreatedAudio, transform);
        return go;
    }

    /// <summary>
    /// Flight-end callback: returns the effect to its metal's pool, plays that metal's sound and
    /// hides it. The type's pool was created when the effect was taken, so Enqueue has a queue.
    /// </summary>
    public void SaveCoinEffect(UIGameOverCoinEffect view)
    {
        switch (view.type)
        {
            case (int)(Coins.eCoinType.GOLD):
                tempGoldEffects.Enqueue(view.gameObject);
                SingletonBehaviour<AudioManager>.Instance().Play(goldAudio, transform);
                break;
            case (int)(Coins.eCoinType.SILVER):
                tempSliverEffects.Enqueue(view.gameObject);
                SingletonBehaviour<AudioManager>.Instance().Play(sliverAudio, transform);
                break;
            case (int)(Coins.eCoinType.COPPER):
                tempCopperEffects.Enqueue(view.gameObject);
                SingletonBehaviour<AudioManager>.Instance().Play(copperAudio, transform);
                break;
        }

        view.gameObject.SetActive(false);
        Animator anim = m_textLevelCoinCount.GetComponent<Animator>();
        // The counter's pop animation starts only if it is not already running, and its end is
        // scheduled once per start, 1 second later.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("CoinTextStart"))
        {
            anim.Play("CoinTextStart");
            CancelInvoke("CoinAnimationOver");
            Invoke("CoinAnimationOver", TIME_COINS_ANIM_DURATION);
        }
    }

    /// <summary>
    /// 計入金幣後顯示
    /// </summary>
    void CoinAnimationOver()
    {
        // Switches to the end state only if the start state is still playing.
        Animator anim = m_textLevelCoinCount.GetComponent<Animator>();
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("CoinTextStart"))
        {
            anim.Play("CoinTextEnd");
        }
    }
    /// <summary>
    /// Prefabs for the flying coins of each metal, and the screen points they start from.
    /// </summary>
    [SerializeField]
    GameObject copperEffect;
    [SerializeField]
    GameObject sliverEffect;
    [SerializeField]
    GameObject goldEffect;
    [SerializeField]
    Transform copperPos;
    [SerializeField]
    Transform sliverPos;
    [SerializeField]
    Transform goldPos;

    [SerializeField]
    AudioClip copperAudio;
    [SerializeField]
    AudioClip sliverAudio;
    [SerializeField]
    AudioClip goldAudio;


    /// <summary>
    /// Static, so the share count keeps growing across results screens for the whole session and is
    /// sent with each share event.
    /// </summary>
    static int m_sharedCount = 0;
    /// <summary>
    /// Displays a screenshot texture in the Snapshot picture, sized to the screen or, when found,
    /// to the parent canvas, with full alpha.
    /// </summary>
    void HandleOnScreenShot(Texture texScreenshot)
    {
        Transform tsSnapshot = transform.Find("Snapshot/Picture");
        if (tsSnapshot != null)
        {
            Image image = tsSnapshot.GetComponent<Image>();
            image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            Canvas uiPopupCanvas = transform.GetComponentInParent<Canvas>();
            if (uiPopupCanvas != null)
            {
                RectTransform rt = uiPopupCanvas.GetComponent<RectTransform>();
                if (rt != null)
                {
                    // The canvas size replaces the screen size set just above, matching the image
                    // to canvas units.
                    image.rectTransform.sizeDelta = rt.sizeDelta;
                }
            }

            if (image != null)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
                // The texture is set on the image's material.
                image.material.mainTexture = texScreenshot;
            }
        }
    }

    public void ClickBtnShareInGameOver()
    {
        Share();
        // Counted after Share starts the coroutine, so the event carries the new total.
        ++m_sharedCount;
        StatisticsAnalytics.CustomEvent("GameOver_Share", m_sharedCount.ToString());
    }
    
    public void Share()
    {
        StartCoroutine( ShareGame() );
    }

    /// <summary>
    /// Share sequence, which only runs when the main camera has CameraZoom. It hides the results
    /// UI, shows the snapshot frame with character, room and total score, captures and saves it,
    /// opens the Android share intent with the saved file, then restores the UI.
    /// </summary>
    private IEnumerator ShareGame()
    {
        CameraZoom czoom = Camera.main.GetComponent<CameraZoom>();
        if (czoom != null)
        {
            banners.SetActive(false);
            scoreAnim.SetActive(false);
            SingletonBehaviour<UIManager>.Instance().InfoUI().gameObject.SetActive(false);
            transform.GetComponent<Image>().enabled = false;

            // Waits one frame so the hidden UI is gone before the snapshot frame appears.
            yield return null;

            snapshot.SetActive(true);

            Transform tSnapshot = snapshot.transform.Find("Image");
            if (tSnapshot != null)
            {
                tSnapshot.GetComponent<Animator>().Play(0);
            }

            Transform text1 = snapshot.transform.Find("Frame/Text1");
            // Frame text is built from the character name and the active room's name.
            text1.GetComponent<Text>().text = Singleton<CharacterManager>.Instance().GetCharacterInfo(-1).GetCharName() + " in " + Singleton<RoomManager>.Instance().GetRoomInfo(SingletonBehaviour<GameController>.Instance().GetActiveRoom().GetRoomID()).m_name;

            Transform text2 = snapshot.transform.Find("Frame/Text2");
            text2.GetComponent<Text>().text = "SCORE: " + Global.TotalScore;

            // The one-second wait lets the snapshot image animation play before the shot.
            yield return new WaitForSeconds(1);
            czoom.Shot();

            yield return null;
            // The file is saved a frame after the shot; the share call below points at the saved
            // file in persistentDataPath.
            czoom.SaveSnapShotToFile();

            yield return new WaitForSeconds(1);

            // The native share intent receives a store link, a message, a title and the screenshot
            // path.
            using (var pluginClass = new AndroidJavaClass("com.prime31.EtceteraPlugin"))
            {
                AndroidJavaObject plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
                plugin.Call(
                    "shareWithNativeShareIntent",
                    "https://play.google.com/store/apps/details?id=com.example.game",
                    "I just died again!",
                   "Share : RoD",
                    Application.persistentDataPath + "/RoDScreenShot.png"
                );
            }

            yield return new WaitForSeconds(1);

            // After sharing, the results UI is restored; banners come back one frame after the
            // rest.
            scoreAnim.SetActive(true);
            snapshot.SetActive(false);
            transform.GetComponent<Image>().enabled = true;
            SingletonBehaviour<UIManager>.Instance().InfoUI().gameObject.SetActive(true);

            yield return null;
            banners.SetActive(true);
        }
    }

    /// <summary>
    /// Two seconds after a video reward, marks the ad banner as claimed by disabling its button,
    /// hiding its green button and showing the amount, then closes the reward panel.
    /// </summary>
    IEnumerator CloseFreeGiftMask(int rewardedCoins)
    {
        yield return new WaitForSeconds(2);
        if (BannerFreePrizeAD != null)
        {
            Button btn = BannerFreePrizeAD.GetComponentInChildren<Button>();
            if (btn != null)
            {
                btn.interactable = false;
            }
            Transform tsGreenButton = BannerFreePrizeAD.FindChild("button");
            if (tsGreenButton != null)
            {
                tsGreenButton.gameObject.SetActive(false);
            }
            Text bannerText = BannerFreePrizeAD.gameObject.GetComponentInChildren<Text>();
            if (bannerText != null)
            {
                bannerText.text=TextHelper.Text("TXT_WATCH_AD_RECEIVED")+" "+ rewardedCoins+ " "+ TextHelper.Text("TXT_COINS");
            }
        }
        if (FreeGiftPanel != null)
        {
            FreeGiftPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rewarded-video callback. It restores audio to the mute setting, and on success grants a
    /// random coin amount, plays a sound and shows the reward panel.
    /// </summary>
    public void OnADDone(string result)
    {
        AudioListener.volume = Global.IsMuteMusic ? 0 : 1;
        Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>().volume = Global.IsMuteMusic ? 0 : 1;

        string errorMessage = string.Empty;
        // The result string is checked by ADManager; on failure only an error is logged and no
        // coins are given.
        if (ADManager.IsShowAdVideoFinished(result, out errorMessage))
        {
            Debug.Log("UIGameOver, show video is success!");
            int cMin = 0;
            int cMax = 0;
            // The online value is read as "min,max". A missing value, or an exception thrown while
            // parsing it, leaves both bounds at 0, which triggers the misc-data fallback.
            string conf = Yodo1SDK.OnlineValue("CoinVideoAd");
            if (!string.IsNullOrEmpty(conf))
            {
                try{
                    string[] range = conf.Split(',');
                    cMin = int.Parse(range[0]);
                    cMax = int.Parse(range[1]);
                }catch(System.Exception)
                {
                }
            }
            if (cMin == 0 && cMax == 0)
            {
                cMin = int.Parse(Global.GetMiscData("CoinVideoAdMin"));
                cMax = int.Parse(Global.GetMiscData("CoinVideoAdMax"));
            }
            // The int overload of Random.Range excludes the max. Example: bounds 10 and 20 give 10
            // to 19 coins.
            int amountReward = UnityEngine.Random.Range(cMin, cMax);
            SingletonBehaviour<AudioManager>.Instance().Play(coin_lots, transform);
            // Coins are added and reported before the panel appears, so closing the panel cannot
            // lose the reward.
            Helper.AddCoin(amountReward);
            StatisticsAnalytics.Reward(amountReward, (int)StatisticsAnalytics.RewardSource.VideoAd);
            //Show Mask for Give Free Coin
            if (FreeGiftPanel != null)
            {
                FreeGiftPanel.gameObject.SetActive(true);
                if (PSCoins != null)
                {
                    PSCoins.Play();
                    if (CoinAmount != null)
                    {
                        CoinAmount.text = amountReward + " Coins";
                    }
                }
                // Started by name, passing the amount so the banner can display it.
                StartCoroutine("CloseFreeGiftMask", amountReward);
            }

        }
        else
        {
            Debug.LogError("UIGameOver, show video is fail: " + errorMessage);
        }
    }

    public void OnCoinChanged() { }

    /// <summary>
    /// Starts a consumable purchase of the current offer. It logs a charge request with a new order
    /// id, price, currency and coin contents. On success it disables the offer button and logs the
    /// charge success for the same order id.
    /// </summary>
    public void Buy()
    {
        // Runs only when an offer product id is set.
        if (_currentOfferProduct.productId != string.Empty)
        {
            ProductData.Product product = ProductData.FindProduct(_currentOfferProduct.productId);
            double price = 0;
            double.TryParse(product.price, out price);
            string currencyCode = product.currencyCode;
            int coins = 0;

            // The coin count is looked up under the "Coins" key and stays 0 when absent.
            Dictionary<string, int> contents = ProductData.FindContents(_currentOfferProduct.productId);
            if (contents != null)
            {
                contents.TryGetValue("Coins", out coins);
            }

            //Create OrderId.
            string orderId = Helper.CreateOrderNumber(64);
            StatisticsAnalytics.ChargeRequest(orderId, _currentOfferProduct.productId, price, currencyCode, coins, StatisticsAnalytics.PaySource.GooglePlay);

            // The callback behaviour carries the purchase response and is handed back through
            // Store once the response is handled.
            CallbackBehaviour requestBehaviour = CallbackBehaviour.New();
            requestBehaviour.OnResponseCallback = (jsonData) =>
            {
                string message = string.Empty;
                if (Yodo1ManagerAndroid.IsPurchaseConsumableSucceeded(jsonData,out message))
                {
                    Debug.Log("UIGameOver, Buy, PurchaseConsumable: " + _currentOfferProduct.productId + " Succeeded");

                    if (BannerIAPOffer != null)
                    {
                        Button topButton = BannerIAPOffer.GetComponentInChildren<Button>();
                        if (topButton != null)
                        {
                            topButton.interactable = false;
                        }
                    }

                    StatisticsAnalytics.ChargeSuccess(orderId, StatisticsAnalytics.PaySource.GooglePlay);
                }
                else
                {
                    Debug.LogError("UIGameOver, Buy, PurchaseConsumable: " + _currentOfferProduct.productId + " Failed: " + message);
                }
                CallbackBehaviour.Store(requestBehaviour);
            };
            IAPurchaser.PurchaseConsumable(_currentOfferProduct.productId, requestBehaviour, requestBehaviour.OnResponse);
        }
    }
    
    /// <summary>
    /// Schedules three local reminders: the first at time seconds, the second one day later and the
    /// third three days later. Example: time = 3600 gives 3600, 90000 and 262800.
    /// </summary>
    public void SendNotification(int time)
    {
        string title = TextHelper.Text("TXT_NOTIFICATION_TITLE");
        string content = TextHelper.Text("TXT_NOTIFICATION_CONTENT");

        // Each of the later two reminders picks one of two texts independently, at 50% each.
        float num = UnityEngine.Random.Range(0.0f, 1.0f);
        float num2 = UnityEngine.Random.Range(0.0f, 1.0f);
        
        string title2 = (num > 0.5f) ? TextHelper.Text("TXT_NOTIFICATION_TITLE_2") : TextHelper.Text("TXT_NOTIFICATION_TITLE_3");
        string content2 = (num > 0.5f) ? TextHelper.Text("TXT_NOTIFICATION_CONTENT_2") : TextHelper.Text("TXT_NOTIFICATION_CONTENT_3");
        string title3 = (num2 > 0.5f) ? TextHelper.Text("TXT_NOTIFICATION_TITLE_4") : TextHelper.Text("TXT_NOTIFICATION_TITLE_5");
        string content3 = (num2 > 0.5f) ? TextHelper.Text("TXT_NOTIFICATION_CONTENT_4") : TextHelper.Text("TXT_NOTIFICATION_CONTENT_5");

        Singleton<NotifyManager>.Instance().Notification(title, content, time, 1);
        Singleton<NotifyManager>.Instance().Notification(title2, content2, time +  24 * 3600, 2);
        Singleton<NotifyManager>.Instance().Notification(title3, content3, time +  24 * 3600 * 3, 3);
    }

    public void OnKeyChanged() { }

    /// <summary>
    /// Refreshes ad availability on leaving, and cancels a pending spotlight so it cannot appear
    /// after the screen is hidden.
    /// </summary>
    private void OnDisable()
    {
        Global global = Singleton<GameManager>.Instance().GetGlobalComponent();

        if(global != null)
        {
            global.SetAvailableVideo(Singleton<ADManager>.Instance().HasVideoAd());
        }

        CancelInvoke("ShowSpotLight");
    }

    private void OnDestroy()
    {
        Global global = Singleton<GameManager>.Instance().GetGlobalComponent();

        if(global != null)
        {
            global.SetAvailableVideo(Singleton<ADManager>.Instance().HasVideoAd());
        }
    }

    /// <summary>
    /// True from StartCoinsAnim until the drain reaches zero; Update runs CoinsAnimUpdate only
    /// while it is set.
    /// </summary>
    private bool m_coinsAnimStart;

    private float baseScoreFinishTime;
    private float bonusScoreFinishTime;
    /// <summary>
    /// Per-frame driver. It handles the back key, steps the coin drain and the score tally, and
    /// keeps the free-prize cooldown banner current.
    /// </summary>
    void Update()
    {
        //關閉視窗
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The back key replays only while the banner group is visible.
            Singleton<GameManager>.Instance().BackFunction(6, () =>
            {
                if (banners.activeSelf)
                {
                    ClickBtnPlayAgainInGameOver();
                }
            });
        }

        // 金幣動畫更新
        if (m_coinsAnimStart)
        {
            CoinsAnimUpdate();
        }

        // 分數動畫更新
        if (currentScoreStatus == ScoreStatus.BaseScore || currentScoreStatus == ScoreStatus.BonusScore)
        {
            UpdateScoreChange();
        }

        //更新下次免費獎勵的cooldown
        if (BannerFreePrizeCD != null && BannerFreePrizeCD.gameObject.activeInHierarchy && sGlobal_ != null)
        {
            // When the cooldown ends, the ready gift banner takes the cooldown banner's place on
            // screen.
            if (sGlobal_.IsGiftCooldownCompeleted())//冷卻時間結束
            {
                BannerFreePrizeCD.gameObject.SetActive(false);
                BannerFreeGift.position = BannerFreePrizeCD.position;
                BannerFreeGift.gameObject.SetActive(true);
            }
            else
            {
                Transform tsCooldownText = BannerFreePrizeCD.FindChild("Cooldown");
                if (tsCooldownText != null)
                {
                    Text text = tsCooldownText.GetComponent<Text>();
                    if (text != null)
                    {
                        // The countdown text is rewritten every frame from the remaining cooldown.
                        string timeString = Utility.ConvertTime(sGlobal_.GetGiftCooldownTimer());
                        // Reminders are sent at most once for each game over; Init clears the flag.
                        isReceiveNotification = PlayerPrefsX.GetBool("AcceptFreePrizeNotification");
                        if (isReceiveNotification && !isSendNotification)
                        {
                            SendNotification((int)sGlobal_.GetGiftCooldownTimer());
                            isSendNotification = true;
                        }
                        text.text = TextHelper.Text("TXT_PRIZECD") + " " + timeString;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the camera zoom, revives the run through GameController, then removes this screen.
    /// </summary>
    public void ClickBtnRevive()
    {
        CameraZoom cameraZoom = Camera.main.GetComponent<CameraZoom>();
        if (cameraZoom)
        {
            cameraZoom.Reset();
        }

        GameController gc = Helper.GetGameController();
        if (gc != null)
        {
            gc.ReviveGameForNormal();
        }
        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);

    }

    /// 
    /// 取得獎勵角色
    ///
    public void ClickBtnWinCharacter()
    {
        // Reopens the cached gacha UI by activating its parent, or loads it the first time.
        if (m_gachaChar != null)
        {
            m_gachaChar.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_gachaChar = SingletonBehaviour<UIManager>.Instance().LoadUI<UIGachaCharacter>("UIGachaCharacter");
        }

        // The flags and quit callback are set on every open, so OnQuitFromCharGacha always runs
        // when the gacha closes.
        if (m_gachaChar != null) {
            m_gachaChar.IsFromGameover = true;
            m_gachaChar.onQuitFromGacha = OnQuitFromCharGacha;
        }
    }

    public void ClickBtnWinRoom()
    {
        SingletonBehaviour<UIManager>.Instance().LoadUI("UIGachaRoom");
    }

    /// <summary>
    /// Saves all data before restarting, then removes this screen.
    /// </summary>
    public void ClickBtnOK()
    {
        Singleton<GameManager>.Instance().SaveAll();
        SingletonBehaviour<GameController>.Instance().PlayAgain();
        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
    }

    //显示免费物品
    public void ShowFreePrize()
    {
        // Opens the prize screen labelled with the current character's name; OnClosePrizeScreen
        // handles its closing.
        GameObject go = SingletonBehaviour<UIManager>.Instance().LoadUI("PrizeScreen");

        if (go != null)
        {
            UIPrizeScreen prizeScreen = go.GetComponent<UIPrizeScreen>();
            if (prizeScreen != null)
            {
                prizeScreen.SetCharacterName(SingletonBehaviour<GameController>.Instance().GetCharacter().GetCharName());
            }
        }
    }

    /// <summary>
    /// After the free gift is taken, puts the cooldown banner in the upper slot and the gacha
    /// banner in the lower slot, re-enables gacha, restarts the gift cooldown and decides whether
    /// play again is shown.
    /// </summary>
    public void OnClosePrizeScreen()
    {
        if (BannerFreeGift != null && BannerFreeGift.gameObject.activeInHierarchy)
        {
            // The tutorial's gift (the only banner after the wake-up lesson) is taken.
            if (!TutorialManager.IsGetFreeGift && TutorialManager.IsTeachWakeUpCharacter)
            {
                TutorialManager.SetTutorial(TutorialManager.eEventSequence.GETTING_FREE_GIFT, true);
            }
            BannerFreeGift.gameObject.SetActive(false);
            BannerFreePrizeAD.gameObject.SetActive(false);
            BannerFreePrizeCD.gameObject.SetActive(true);
            BannerGachaChar.gameObject.SetActive(true);
            BannerFreePrizeCD.transform.position = UpperBannerPos.position;
            BannerGachaChar.transform.position = LowerBannerPos.position;

            Button btn = BannerGachaChar.GetComponent<Button>();//免費獎勵獲得的時候啟用抽角色按鈕
            if (btn != null)
            {
                btn.interactable = true;
            }
        }
        // Replays the banners' animation from the first state.
        ScriptScore.AnimatorBanners.Play(0);
        if (sGlobal_ != null)
        {
            sGlobal_.ResetFreeGiftCooldown();
        }

        // During the tutorial stage after the gift but before the random-character lesson, play
        // again stays hidden.
        if (!m_btnPlayAgain.activeInHierarchy )
        {
            if (m_btnPlayAgain)
            {
                m_btnPlayAgain.SetActive(true);
                if (TutorialManager.IsGetFreeGift && !TutorialManager.IsTeachRandomCharacter)
                {
                    m_btnPlayAgain.SetActive(false);
                }
            }
            BannerFreePrizeCD.gameObject.SetActive(false);
            BannerGachaChar.gameObject.SetActive(true);

            
        }
    }

    //影片回顧
    public void ShowReplayVideo()
    {
        // Opens the ReplayKit preview of the recorded run.
        ReplayKit.Preview();
    }

    public void PlayVideo()
    {
        // The ad is only requested when a video is ready; OnADDone receives the result.
        if (Singleton<ADManager>.Instance().HasVideoAd())
        {
            Singleton<ADManager>.Instance().ShowVideoAd(this,OnADDone);
        }
    }

    #region UIGameOverActions

    public void ClickBtnBuyInGameOver()
    {
        Buy();
        StatisticsAnalytics.CustomEvent("GameOver_Buy");
    }

    /// <summary>
    /// Session-wide counters like the share count, sent with each play again and watch-ad event.
    /// </summary>
    static int m_playAgainCount = 0;
    public void ClickBtnPlayAgainInGameOver()
    {
        ClickBtnOK();
        ++m_playAgainCount;
        StatisticsAnalytics.CustomEvent("GameOver_PlayAgain", m_playAgainCount.ToString());
    }

    public void ClickBtnShowFreePrizeInGameOver()
    {
        ShowFreePrize();
        StatisticsAnalytics.CustomEvent("GameOver_ShowFreePrize");
    }

    static int m_watchADCount = 0;
    public void ClickBtnWatchADInGameOver()
    {
        PlayVideo();
        ++m_watchADCount;
        StatisticsAnalytics.CustomEvent("GameOver_WatchAD", m_watchADCount.ToString());
    }

    /// <summary>
    /// Hides the tutorial spotlight, opens the gacha and, during the tutorial stage after the gift,
    /// marks the gacha-after-gift step as done.
    /// </summary>
    public void ClickBtnWinCharacterInGameOver()
    {
        HideSpotLight();  
        ClickBtnWinCharacter();
        StatisticsAnalytics.CustomEvent("GameOver_UIGachaChar");
        if (!TutorialManager.IsGachaAfterGift && TutorialManager.IsGetFreeGift && !TutorialManager.IsTeachRandomCharacter)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.GACHA_AFTER_GIFT, true);
        }
    }

    #endregion

    /// <summary>
    /// Called when the gacha UI closes. It unsubscribes, refreshes the win-character button for the
    /// new coin balance and shows play again.
    /// </summary>
    private void OnQuitFromCharGacha()
    {
        Debug.Log(">>>>>>>>>>>>>>>>OnQuitFromCharGacha");
        m_gachaChar.onQuitFromGacha -= OnQuitFromCharGacha;

 
        CheckWinCharacterBannerAvaliable();

        if (m_btnPlayAgain != null)
        {
            m_btnPlayAgain.SetActive(true);
            // During the tutorial after the gift, play again stays hidden until at least 3
            // characters are unlocked.
            if (TutorialManager.IsGetFreeGift && !TutorialManager.IsTeachRandomCharacter && Singleton<CharacterManager>.Instance().GetUnlockedCount() < 3)
            {
                m_btnPlayAgain.SetActive(false);
            }
        }
   
    }
    
    /// <summary>
    /// Shows and enables the win-character button only when the coin balance reaches
    /// m_btnWinCharacterCondition. Example: with the default 100, 99 coins hide it.
    /// </summary>
    private void CheckWinCharacterBannerAvaliable()
    {
        bool active = true;
        if (Helper.GetCoin() < m_btnWinCharacterCondition)
        {
            active = false;
        }

        if (m_btnWinCharacter != null)
        {
            m_btnWinCharacter.gameObject.SetActive(active);
            m_btnWinCharacter.interactable = active;
        }
    }

    [HideInInspector]
    public GameObject spotLight;
    /// <summary>
    /// Creates the spotlight once from Resources as a child of this screen, scaled 1.2 × 0.8, and
    /// leaves it hidden until ShowSpotLight.
    /// </summary>
    public void AddSpotLight()
    {
        string path = "SceneObjects/SpotLightUIPopup";
        if (spotLight == null)
        {
            spotLight = (GameObject)GameObject.Instantiate(Resources.Load(path));
            spotLight.transform.SetParent(gameObject.transform);
            spotLight.transform.localScale = new Vector3(1.2f,0.8f,1);
            spotLight.transform.localPosition = Vector3.zero;
            spotLight.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the spotlight at the win-character anchor, with its animation delayed by 4.5 seconds;
    /// if it is already visible, nothing changes.
    /// </summary>
    public void ShowSpotLight()
    {
        if (spotLight != null && !spotLight.activeSelf)
        {
            spotLight.SetActive(true);
            spotLight.GetComponent<SpotLightUIAnim>().ShowAnimByDelay(4.5f);
            spotLight.transform.position = m_btnWinCharacterSpotLight.transform.position;
        }
       
    }
    public void HideSpotLight()
    {
        if (spotLight != null)
        {
            spotLight.SetActive(false);
        }
    }
}
