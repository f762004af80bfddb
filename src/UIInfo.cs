/*
 * Drives the in-game HUD. It switches three groups of transforms (gameplay, main room and game
 * over) on and off as camera and game-controller events fire, and keeps the coin, key, score and
 * multiplier labels in step with change subjects taken from the subject manager. The subjects are
 * fetched in Awake but subscribed in Start, so labels only refresh on notifications that arrive
 * after Start. It also runs a per-second countdown label that can follow a world target, plays the
 * skill-message animation and opens the shop prefab. Pause clicks, the Escape key and app
 * suspension are all routed into the game controller's pause and resume.
 */
using System;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Apple.ReplayKit;

public class UIInfo : MonoBehaviour {
    /// <summary>
    /// Alpha that dims a coin icon or label, or the score, when its value is zero; ALPHA_AS_NO_ZERO
    /// is the full opacity used for any other value.
    /// </summary>
    private const float ALPHA_AS_ZERO = 0.5f;
    private const float ALPHA_AS_NO_ZERO = 1.0f;

    /// <summary>
    /// Gameplay, main-room and game-over HUD groups. Each ShiftHUD method activates one group and
    /// deactivates the other two, HideHUD deactivates all three, and null or empty arrays are
    /// skipped.
    /// </summary>
    [SerializeField] private Transform[] GPHUDObjects;
    [SerializeField] private Transform[] MRHUDObjects;
    [SerializeField] private Transform[] GOHUDObjects;
    [SerializeField] private Text m_textGoldCount;
    [SerializeField] private tk2dSprite m_iconGold;
    [SerializeField] private Text m_textSliverCount;
    [SerializeField] private tk2dSprite m_iconSliver;
    [SerializeField] private Text m_textCopperCount;
    [SerializeField] private tk2dSprite m_iconCopper;
    [SerializeField] private Text m_textCoinCount;
    [SerializeField] private Text m_textGPCoinCount;
    [SerializeField] private Text m_textKeyCount;
    [SerializeField] private Text m_textGPKeyCount;
    [SerializeField] private Text m_textScoreCount;
    [SerializeField] private Text m_textScoreLabel;
    [SerializeField] private Text m_textCountDown;
    [SerializeField] private Text m_textScoreMultipler;
	[SerializeField] public Button PauseButton;

    public Text m_textInfo;
    public GameObject m_skillMessage;
    public ShowScore m_comboGetCoin;

    public bool isEnablePause;
    /// <summary>
    /// Whole seconds left in the countdown; CountDown lowers it by one each second.
    /// </summary>
    private int m_countDownTimer = 0;

    /// <summary>
    /// World transform the countdown label tracks in LateUpdate; when it is null the label stays
    /// where it is.
    /// </summary>
    private Transform m_followTarget = null;

    private CoinGoldChangedSubject m_goldChangedSubject;
    private CoinSliverChangedSubject m_sliverChangedSubject;
    private CoinCopperChangedSubject m_copperChangedSubject;
    private CoinChangedSubject m_coinChangedSubject;
    private KeyChangedSubject m_keyChangedSubject;
    private ScoreChangedSubject m_scoreChangedSubject;
    private SubjectUnlockedRoomsNumberChange m_subNumberUnlockedRooms;

    /// <summary>
    /// Shop instance opened by PlusKeys or PlusCoin, kept so that opening it again first destroys
    /// the previous copy.
    /// </summary>
    private GameObject _oShop;

    [SerializeField] private GameObject m_ktplayButton;
    [SerializeField] private GameObject m_yodoGmg;
    [SerializeField] private GameObject m_coinInfo;
    [SerializeField] private GameObject m_settingButton;
    [SerializeField] private GameObject m_videoButton;
    [SerializeField] private GameObject m_google;

    /// <summary>
    /// Caches the subjects and hooks the camera and controller events; Camera.main must exist here.
    /// Moving the camera up or down hides every HUD group, moving it back restores the main-room
    /// HUD, and game start switches to the gameplay HUD.
    /// </summary>
    private void Awake () {
        m_goldChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinGoldChangedSubject>();
        m_sliverChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinSliverChangedSubject>();
        m_copperChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinCopperChangedSubject>();
        m_coinChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinChangedSubject>();
        m_keyChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<KeyChangedSubject>();
        m_scoreChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<ScoreChangedSubject >();
        m_subNumberUnlockedRooms = SingletonBehaviour<SubjectManager>.Instance().GetSubject<SubjectUnlockedRoomsNumberChange>();

        CameraMove camMove = Camera.main.GetComponent<CameraMove>();
        if (camMove != null) {
            camMove.OnCameraMoveUp += () => {
                HideHUD();
            };
            camMove.OnCameraMoveDown += () => {
                HideHUD();
            };
            camMove.OnCameraMoveBack += () => {
                ShiftHUDMainRoom();
            };
        }

        SingletonBehaviour<GameController>.Instance().OnLoadCharacterInMainRoom += OnLoadCharacter;
        SingletonBehaviour<GameController>.Instance().EventGameStart += () => {
            ShiftHUDGamePlay();
        };
        SingletonBehaviour<GameController>.Instance().EventGameResume += () => {
            OnGameResume();
        };
    }

    /// <summary>
    /// Subscribes to the change subjects cached in Awake and starts the transient elements hidden.
    /// </summary>
    private void Start () {
        m_goldChangedSubject.OnNotify += OnGoldChanged;
        m_sliverChangedSubject.OnNotify += OnSliverChanged;
        m_copperChangedSubject.OnNotify += OnCopperChanged;
        m_coinChangedSubject.OnNotify += OnCoinChanged;
        m_keyChangedSubject.OnNotify += OnKeyChanged;
        m_scoreChangedSubject.OnNotify += OnScoreChanged;
        m_subNumberUnlockedRooms.OnNotify += OnScoreMultiplerChanged;

        m_textCountDown.gameObject.SetActive(false);
        m_textInfo.gameObject.SetActive(false);
        m_skillMessage.SetActive(false);
    }

    /// <summary>
    /// Chooses the HUD group from the game state each time the object is enabled: PLAYING shows the
    /// gameplay group and any other state shows the main room. Transient labels are then cleared.
    /// </summary>
    private void OnEnable () {
        if (SingletonBehaviour<GameController>.Instance().GetCurrentGameState() == GameController.eGameState.PLAYING) {
            ShiftHUDGamePlay();
        } else {
            ShiftHUDMainRoom();
        }

        RestAction();
        CheckTutorialToHiddenGameObjects();
    }

    /// <summary>
    /// Escape only acts while the pause button is visible; the callback handed to the game manager
    /// toggles pause.
    /// </summary>
    void Update () {
        if (PauseButton.gameObject.activeSelf &&
            Input.GetKeyDown(KeyCode.Escape))
        {
            Singleton<GameManager>.Instance().BackFunction(4, () => {
                ClickBtnPauseInGameplay();
            });
        }
    }

    /// <summary>
    /// Both flags default to true when no TutorialManager instance exists; otherwise they are read
    /// from the two tutorial steps.
    /// </summary>
    private void CheckTutorialToHiddenGameObjects () {
        bool isIntroFininsh        = true;
        bool isInroScienFininsh    = true;

        TutorialManager tutorialManager = SingletonBehaviour<TutorialManager>.Instance();
        if (tutorialManager) {
            isIntroFininsh          = tutorialManager.IsTutorialFinished(TutorialManager.eEventSequence.TAP_TO_START);
            isInroScienFininsh      = tutorialManager.IsTutorialFinished(TutorialManager.eEventSequence.INTRODUCE_SCIENTIST);
        }
    }

    /// <summary>
    /// With isMain set, the GMG button needs the regular tutorial to be over, the region check, its
    /// remote switch set to "on" and a matching current language. The other button needs the
    /// tutorial end and its own switch, and sits at x 175 when GMG is shown beside it and at x 70
    /// otherwise. Without isMain those buttons are hidden, and the video button shows only after
    /// the tutorial, when ReplayKit is supported and the app runs on the iPhone player.
    /// </summary>
    public void RefreshInfoButton (bool isMain) {
        if (isMain) {
            bool gmg = TutorialManager.IsRegularStepEnd && Yodo1SDK.IsChinaRegion() &&
                    Yodo1SDK.OnlineValue("Yodo1SDK_GMG").Equals("on") &&
                    TextHelper.CurrentLanguage().Equals("Chinese (Simplified)");
            m_yodoGmg.SetActive(gmg);

            bool ktplay = TutorialManager.IsRegularStepEnd && Yodo1SDK.OnlineValue("ROD_KTPLAY").Equals("on");
            m_ktplayButton.SetActive(ktplay);
            if (gmg) {
                m_ktplayButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(175, -46);
            } else {
                m_ktplayButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(70, -46);
            }
            m_videoButton.SetActive(false);
            m_google.SetActive(false);
        } else {
            m_yodoGmg.SetActive(false);
            m_google.SetActive(false);
            m_ktplayButton.SetActive(false);
            if (TutorialManager.IsRegularStepEnd && ReplayKit.IsSupported()) {
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    m_videoButton.SetActive(true);
                } else {
                    m_videoButton.SetActive(false);
                }
            } else {
                m_videoButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Acts only while the video button is visible. Without closeRecording it hides the button
    /// unless a recording is in progress; with closeRecording it finishes the recording through
    /// VideoRecord, if that component is present, and then hides the button.
    /// </summary>
    public void HideVideoStatus (bool closeRecording = false) {
        if (m_videoButton.activeSelf) {
            if (!Global.VideoRecording && !closeRecording) {
                m_videoButton.SetActive(false);
            } else if (closeRecording) {
                VideoRecord vR = m_videoButton.GetComponent<VideoRecord>();
                if (vR) {
                    vR.FinishVideo();
                }
                m_videoButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A character load only refreshes the multiplier label; the info argument is not read.
    /// </summary>
    private void OnLoadCharacter (CharacterManager.CharacterInfo info) {
        OnScoreMultiplerChanged();
    }

    public void ShiftHUDGameOver () {
        if ((GPHUDObjects != null) && (GPHUDObjects.Length > 0)) {
            for (int i = 0; i < GPHUDObjects.Length; i++) {
                GPHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((MRHUDObjects != null) && (MRHUDObjects.Length > 0)) {
            for (int i = 0; i < MRHUDObjects.Length; i++) {
                MRHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((GOHUDObjects != null) && (GOHUDObjects.Length > 0)) {
            for (int i = 0; i < GOHUDObjects.Length; i++) {
                GOHUDObjects[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// After the gameplay group is shown, the pause button is enabled unless the state is GAMEOVER.
    /// The score alpha is reset to full here because GameOverScoreChange may have dimmed it for a
    /// zero score.
    /// </summary>
    public void ShiftHUDGamePlay () {
        if ((MRHUDObjects != null) && (MRHUDObjects.Length > 0)) {
            for (int i = 0; i < MRHUDObjects.Length; i++) {
                MRHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((GOHUDObjects != null) && (GOHUDObjects.Length > 0)) {
            for (int i = 0; i < GOHUDObjects.Length; i++) {
                GOHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((GPHUDObjects != null) && (GPHUDObjects.Length > 0)) {
            for (int i = 0; i < GPHUDObjects.Length; i++) {
                GPHUDObjects[i].gameObject.SetActive(true);
            }
        }

        if (SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.GAMEOVER) {
            EnablePause(false);
        } else {
            EnablePause(true);
        }

        Color c = m_textScoreCount.color;
        c.a = ALPHA_AS_NO_ZERO;
        m_textScoreCount.color = c;
        m_textScoreLabel.color = c;
    }

    public void ShiftHUDMainRoom () {
        if ((GOHUDObjects != null) && (GOHUDObjects.Length > 0)) {
            for (int i = 0; i < GOHUDObjects.Length; i++) {
                GOHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((GPHUDObjects != null) && (GPHUDObjects.Length > 0)) {
            for (int i = 0; i < GPHUDObjects.Length; i++) {
                GPHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((MRHUDObjects != null) && (MRHUDObjects.Length > 0)) {
            for (int i = 0; i < MRHUDObjects.Length; i++) {
                MRHUDObjects[i].gameObject.SetActive(true);
            }
        }

        CheckTutorialToHiddenGameObjects();
    }


	/// <summary>
	/// Sets interactable, visibility and isEnablePause together, and does nothing if PauseButton is
	/// unassigned.
	/// </summary>
	public void EnablePause (bool enable = true) {
		if (PauseButton != null && PauseButton.gameObject != null) {
			PauseButton.interactable = enable;
            PauseButton.gameObject.SetActive(enable);
            isEnablePause = enable;
		}
	}

    public void OpenOptions () {
        SingletonBehaviour<UIManager>.Instance().LoadUI("UI/Missions/OptionScreen");
    }

    public void HideHUD () {
        if ((GPHUDObjects != null) && (GPHUDObjects.Length > 0)) {
            for (int i = 0; i < GPHUDObjects.Length; i++) {
                GPHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((MRHUDObjects != null) && (MRHUDObjects.Length > 0)) {
            for (int i = 0; i < MRHUDObjects.Length; i++) {
                MRHUDObjects[i].gameObject.SetActive(false);
            }
        }

        if ((GOHUDObjects != null) && (GOHUDObjects.Length > 0)) {
            for (int i = 0; i < GOHUDObjects.Length; i++) {
                GOHUDObjects[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnGameResume () {
    }

    /// <summary>
    /// These handlers read the current in-game totals from Helper, while SetGoldValue and its
    /// siblings take an explicit value instead.
    /// </summary>
    public void OnGoldChanged () {
        SetCoinValue(m_iconGold, m_textGoldCount, Helper.GetGoldInGame());
    }

    public void OnSliverChanged () {
        SetCoinValue(m_iconSliver, m_textSliverCount, Helper.GetSliverInGame());
    }

    public void OnCopperChanged () {
        SetCoinValue(m_iconCopper, m_textCopperCount, Helper.GetCopperInGame());
    }

    public void SetGoldValue (int gold) {
        SetCoinValue(m_iconGold, m_textGoldCount, gold);
    }

    public void SetSliverValue (int sliver) {
        SetCoinValue(m_iconSliver, m_textSliverCount, sliver);
    }

    public void SetCopperValue (int copper) {
        SetCoinValue(m_iconCopper, m_textCopperCount, copper);
    }

    /// <summary>
    /// A zero count dims the icon and label to 0.5 alpha, and any other count shows them at 1.0.
    /// Colours and the outline change only when the alpha actually changes, but the text is
    /// rewritten on every call. For example, 0 gives alpha 0.5 with the outline off, and 12 gives
    /// alpha 1.0 with the outline on and the text "12".
    /// </summary>
    private void SetCoinValue (tk2dSprite icon, Text lable, int coins) {
        float alpha = (coins == 0) ? ALPHA_AS_ZERO : ALPHA_AS_NO_ZERO;
        if (icon) {
            Color c = icon.color;
            if (c.a != alpha) {
                c.a = alpha;
                icon.color = c;
            }
        }

        if (lable) {
            Color c = lable.color;
            if (c.a != alpha) {
                c.a = alpha;
                lable.color = c;

                Outline outline = lable.GetComponent<Outline>();
                if (outline != null)
                    outline.enabled = !(alpha == ALPHA_AS_ZERO);
            }

            lable.text = coins.ToString();
        }
    }

    /// <summary>
    /// GetCoinToShow returns a string that is parsed to an int before formatting, so a non-numeric
    /// value makes int.Parse throw a FormatException. The main-room and gameplay labels receive the
    /// same text.
    /// </summary>
    public void OnCoinChanged () {
        string coin = Utility.SetNumFormat(int.Parse(Helper.GetCoinToShow()));
        m_textCoinCount.text = coin;
        m_textGPCoinCount.text = coin;
    }

    public void OnKeyChanged () {
        m_textKeyCount.text = string.Empty + Helper.GetKey();
        m_textGPKeyCount.text = string.Empty + Helper.GetKey();
    }

    /// <summary>
    /// The score shown is the controller's distance, formatted and prefixed with a space.
    /// </summary>
    public void OnScoreChanged () {
        m_textScoreCount.text = " " + Utility.SetNumFormat(SingletonBehaviour<GameController>.Instance().GetDistance());
    }

    /// <summary>
    /// Shows the multiplier with an X suffix, so 3 becomes "3X".
    /// </summary>
    private void OnScoreMultiplerChanged () {
        int multi = Helper.GetGameController().GetScoreMultiple();
        m_textScoreMultipler.text = multi.ToString() + "X";
    }

    /// <summary>
    /// Runs after movement each frame and places the label 2 units above the target.
    /// </summary>
    void LateUpdate () {
        if (m_textCountDown.IsActive() && m_followTarget) {
            m_textCountDown.transform.position = m_followTarget.position + Vector3.up * 2;
        }
    }

    /// <summary>
    /// Fractional time is truncated, so 3.7 starts at 3 and shows it immediately; CountDown then
    /// ticks once per second. A new call replaces the previous target.
    /// </summary>
    public void StartCountDown (float countDownTime, Transform target = null) {
        m_followTarget = target;

        m_textCountDown.gameObject.SetActive(true);
        m_countDownTimer = (int)countDownTime;
        m_textCountDown.text = m_countDownTimer.ToString();
        Invoke("CountDown", 1.0f);
    }

    /// <summary>
    /// CancelInvoke with no arguments cancels every pending Invoke on this component, not only
    /// CountDown.
    /// </summary>
    public void EndCountDown () {
        m_followTarget = null;

        m_textCountDown.gameObject.SetActive(false);
        CancelInvoke();
    }

    /// <summary>
    /// Starting from 3, the label shows 2, then 1, then 0, and at 0 EndCountDown hides it. A start
    /// of 0 or less goes straight to -1 and ends on the first tick.
    /// </summary>
    private void CountDown () {
        m_countDownTimer--;
        m_textCountDown.text = m_countDownTimer.ToString();
        if (m_countDownTimer > 0) {
            Invoke("CountDown", 1.0f);
        } else {
            EndCountDown();
        }
    }

    /// <summary>
    /// Restarts the SkillMessage state from time 0 at normal speed and then fills in the content
    /// for the character. Init only runs when an Animator is present.
    /// </summary>
    public void ShowSkillMessage (int characterID) {
        if (m_skillMessage) {
            m_skillMessage.SetActive(true);
            Animator animator = m_skillMessage.GetComponent<Animator>();
            if (animator) {
                animator.speed = 1.0f;
                animator.Play("SkillMessage", -1, 0.0f);
                SkillMessageInit skillMessageInit = m_skillMessage.GetComponent<SkillMessageInit>();
                if (skillMessageInit) {
                    skillMessageInit.Init(characterID);
                }
            }
        }
    }

    /// <summary>
    /// Plays the hide animation and leaves the object active.
    /// </summary>
    public void HideSkillMessage () {
        if (m_skillMessage) {
            Animator animator = m_skillMessage.GetComponent<Animator>();
            if (animator) {
                animator.Play("HideMessage");
            }
        }
    }

    /// <summary>
    /// Opens the shop at section 1, while PlusCoin opens section 0.
    /// </summary>
    public void PlusKeys () {
        if (_oShop != null) {
            GameObject.Destroy(_oShop);
        }

        _oShop = GameObject.Instantiate(Resources.Load<GameObject>("UI/Shop/Shop")) as GameObject;
        Shop shop = _oShop.GetComponent<Shop>();
        if (shop != null) {
            shop.SetSection(1);
        }
    }

    public void PlusCoin () {
        if (_oShop != null) {
            GameObject.Destroy(_oShop);
        }

        _oShop = GameObject.Instantiate(Resources.Load<GameObject>("UI/Shop/Shop")) as GameObject;
        Shop shop = _oShop.GetComponent<Shop>();
        if (shop != null) {
            shop.SetSection(0);
        }
    }

    /// <summary>
    /// Hides every transient element and clears the info text; m_textInfo, m_skillMessage and
    /// m_comboGetCoin must all be assigned.
    /// </summary>
    public void RestAction () {
        m_textCountDown.gameObject.SetActive(false);
        m_textInfo.gameObject.SetActive(false);
        m_textInfo.text = string.Empty;
        m_skillMessage.SetActive(false);
        m_comboGetCoin.gameObject.SetActive(false);
    }

    public void ResectTextInfo () {
        m_textInfo.gameObject.SetActive(false);
        m_textInfo.text = string.Empty;
    }

    public void ClickBtnPlusCoinInMainRoom () {
        GameController.EnterBatterySaving();
        PlusCoin();
        StatisticsAnalytics.CustomEvent("MainRoom_ClickPlusCoin");
    }

    /// <summary>
    /// In PAUSE this resumes the game; in any other state it pauses and logs an analytics event.
    /// </summary>
    public void ClickBtnPauseInGameplay () {
        if (SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.PAUSE) {
            SingletonBehaviour<GameController>.Instance().GameResume();
        } else {
            SingletonBehaviour<GameController>.Instance().GamePause();
            StatisticsAnalytics.CustomEvent("Gameplay_Pause");
        }
    }

    public void ClickBtnShowGMG () {
        Yodo1SDK.ShowGmG();
    }

    public void ClickBtnShowKT () {
        SingletonBehaviour<KTPlaySDK>.Instance().Show();
    }

    /// <summary>
    /// Writes the final score. Only zero dims the score and its label; any other value leaves the
    /// current alpha, which ShiftHUDGamePlay later resets.
    /// </summary>
    public void GameOverScoreChange (int score) {
        m_textScoreCount.text = " " + Utility.SetNumFormat(score);
        if (score == 0) {
            Color zero = m_textScoreCount.color;
            zero.a = ALPHA_AS_ZERO;
            m_textScoreCount.color = zero;
            m_textScoreLabel.color = zero;
        }
    }

    /// <summary>
    /// On suspension this pauses and loads the pause screen. It skips both in REVIVE_FOR_TUTORIAL,
    /// when the pause button is hidden, or when the pause screen is already loaded and active.
    /// </summary>
    void OnApplicationPause (bool isPause) {
        if (isPause) {
            if (SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.REVIVE_FOR_TUTORIAL) {
                return;
            }

            if (PauseButton.gameObject.activeSelf) {
                string path = "Missions/UIPauseScreen";
                GameObject ui = SingletonBehaviour<UIManager>.Instance().FindUI(path);
                if (ui == null || !ui.activeSelf) {
                    ClickBtnPauseInGameplay();

                    ui = SingletonBehaviour<UIManager>.Instance().LoadUI(path);
                    ui.GetComponent<UIPauseScreen>().RefreshView(UIPauseScreen.PauseType.Normal);
                }
            }
        }
    }
}
