/*
 * Drives the UI side of the first-run tutorial. It mirrors TutorialManager's per-sequence finished
 * flags in eventDic, reacts once to each sequence reported finished, and shows, hides, flashes or
 * spotlights main-screen buttons to match the current stage. Work that must wait for the scene
 * runs through TutorialStepWatcher components added to this GameObject: each one's onRunning
 * callback sets isDone once its condition holds, and watcherDic tracks it until its onEnd removes
 * it. Init starts a global watcher that sets up the main UI, the main room and the character
 * scroll once each, and those set-ups attach further watchers, status watchers and button
 * listeners. Progress is read from TutorialManager's static flags and recorded through
 * TutorialManager.SetTutorial, often from click listeners this class adds and later removes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 教學檢查腳本
/// </summary>
public class TutorialChecker : MonoBehaviour {

    /// <summary>
    /// Character ids passed to CharScroll.SetToTube during the early lessons. OnSetCharScroll
    /// centres 107 before a minion is made and 127 afterwards, and OnLockonTorbbit falls back to
    /// 127 while the wake-up lesson is not yet taught.
    /// </summary>
    public const int CHAR_ID_CAT = 107;
    public const int CHAR_ID_MONKEY = 127;
    /// <summary>
    /// Each string serves as both the Animator trigger that SetButtonStauts fires and the state
    /// name it checks, so a button's animator must use the same names for both.
    /// </summary>
    private const string BUTTON_STAUTS_NORMAL = "Normal";
    private const string BUTTON_STAUTS_DISABLED = "Disabled";
	private const string BUTTON_STAUTS_FLASH = "Flash";
    /// <summary>
    /// English room names compared with RoomInfo.m_enName in OnUITeachInRoomShow to pick a
    /// room-specific failure event.
    /// </summary>
    private const string ROOM_BOXINGRING = "Boxing Brim";
    private const string ROOM_SLIMEROOM = "Slimy Sewers";
    private const string ROOM_BARRELBLAST = "Barrel Blast";
    /// <summary>
    /// PlayerPrefs key for the room-gallery index stored by SetFirstGachaedRoom.
    /// CheckTutorialOnMainRoomReady reads it back, getting -1 when it was never written.
    /// </summary>
    private const string KEY_FIRST_GACHAED_ROOM = "k_first_gachaed_room";

    /// <summary>
    /// Set by Init rather than on creation, so Instance stays null until Start has run on this
    /// component.
    /// </summary>
    private static TutorialChecker m_instance;
    /// <summary>
    /// Counter built into every step watcher id and advanced after each add, so two watchers with
    /// the same name still get distinct keys.
    /// </summary>
    private int m_watcherId;
    private UIMain m_uiMain;
    private MainRoom m_mainRoom;
    private UIGameOver m_gameOver;
    /// <summary>
    /// Backing value for IsLockCharacterScroll. It only becomes true when a CharScroll existed at
    /// the moment of setting.
    /// </summary>
    private bool m_IsLockCharScroll;
    /// <summary>
    /// Holds one entry per eTutorialManager.eEventSequence value, seeded from TutorialManager at
    /// Init and set to true the first time a sequence is reported finished. This lets
    /// OnTutorialFinished run each sequence's reaction at most once per Init.
    /// </summary>
    private Dictionary<TutorialManager.eEventSequence, bool> eventDic;
    private TutorialManager m_tm;
    /// <summary>
    /// Live step watchers keyed by their full id, "step_&lt;counter&gt;_&lt;name&gt;". A watcher's
    /// entry is removed when it raises onEnd.
    /// </summary>
    private Dictionary<string, TutorialStepWatcher> watcherDic;

    /// <summary>
    /// Each flag is set by OnGlobalCheck the first time its object is available, so that object's
    /// set-up runs once per Init. The global watcher finishes once all three are true.
    /// </summary>
    private bool m_isUIMainReady;
    private bool m_isMainRoomReady;
    private bool m_isCharScrollReady;

    private TutorialStautsWatcher m_sw_mainRoom;
    /// <summary>
    /// Status watchers attach to a GameObject and call back when it is enabled. This one is created
    /// in OnCharScrollReady.
    /// </summary>
    private TutorialStautsWatcher m_sw_charScroll;

    private bool m_isFirstLoading;


    public static TutorialChecker Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Looked up through UIManager on first use and then cached. The == null test uses Unity's
    /// object equality, so a destroyed UI is looked up again on the next read.
    /// </summary>
    public UIMain UIMain
    {
        get
        {
           
            if (m_uiMain == null)
            {
                m_uiMain = SingletonBehaviour<UIManager>.Instance().MainUI();
            }
            return m_uiMain;
        }
    }

    /// <summary>
    /// Cached the same way through RoomLoader.GetMainRoom. While no main room exists, every read
    /// repeats the lookup and returns null.
    /// </summary>
    public MainRoom MainRoom
    {
        get
        {
            if (m_mainRoom == null)
            {
                m_mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
            }
            return m_mainRoom;
        }
    }

    /// <summary>
    /// Cached the same way through UIManager.GameOver.
    /// </summary>
    public UIGameOver UIGameOver
    {
        get
        {

            if (m_gameOver == null)
            {
                m_gameOver = SingletonBehaviour<UIManager>.Instance().GameOver();
            }
            return m_gameOver;
        }
    }

    /// <summary>
    /// Not cached: it reads the main room's m_charsScroll on every call, and is null until the main
    /// room exists.
    /// </summary>
    public CharsScroll CharScroll
    {
        get
        {
            if (MainRoom != null)
            {
                return MainRoom.m_charsScroll;
            }
            return null;
        }
    }

    /// <summary>
    /// The lock is passed on to CharScroll.IsLockScroll only when the scroll exists. Otherwise the
    /// stored flag is forced to false, so a lock requested before the scroll loads is dropped; the
    /// step watchers set it again once the scroll is there.
    /// </summary>
    public bool IsLockCharacterScroll
    {
        get
        {
            return m_IsLockCharScroll;
        }
        set
        {
            if(CharScroll != null)
            {
                m_IsLockCharScroll = value;
                CharScroll.IsLockScroll = m_IsLockCharScroll;
               
            }
            else
            {
                m_IsLockCharScroll = false;
            }
    
        }
    }

	// Use this for initialization
	void Start () {
        Init();
	}


    
    /// <summary>
    /// Resets the instance, watcher counter, watcher table and readiness flags. If a
    /// TutorialManager is found, it then snapshots the finished state, takes over the manager's
    /// onTutorialFinished callback (replacing any earlier handler) and starts the global watcher,
    /// whose id is "step_0_global" because the counter was just zeroed. Without a TutorialManager
    /// no watcher starts and eventDic stays unset.
    /// </summary>
    public void Init()
    {
        m_instance = this;
        m_watcherId = 0;
        m_isFirstLoading = true;
        m_tm = SingletonBehaviour<TutorialManager>.Instance();

        watcherDic = new Dictionary<string, TutorialStepWatcher>();
        m_isUIMainReady = false;
        m_isMainRoomReady = false;
        m_isCharScrollReady = false;

        if (m_tm != null)
        {
            InitEventDic();
            m_tm.onTutorialFinished = OnTutorialFinished;
            AddStepWatcher(OnGlobalCheck, "global", null, null);
        }

    }


    /************* functions for common event watcher and steps START *************/

    private void InitEventDic()
    {
        eventDic = new Dictionary<TutorialManager.eEventSequence, bool>();
        // Enum.GetValues returns every declared value, so indexing eventDic by any sequence later
        // always finds a key.
        foreach(TutorialManager.eEventSequence e in TutorialManager.eEventSequence.GetValues(typeof(TutorialManager.eEventSequence)))
        {
            bool isFinished = m_tm.IsTutorialFinished(e);
            eventDic.Add(e, isFinished);
        }
    }

    /// <summary>
    /// Pipeline of TutorialManager.
    /// When any tutorial is finished , will get call once.
    /// </summary>
    /// <param name="eventSequence"></param>
    /// <param name="isFinished"></param>
    private void OnTutorialFinished(TutorialManager.eEventSequence eventSequence, bool isFinished)
    {
        // Reports with isFinished false are ignored, and so are repeated reports for a sequence
        // already recorded as finished.
        if(isFinished == true && eventDic[eventSequence] == false)
        {
            eventDic[eventSequence] = isFinished; // is finished

            switch(eventSequence)
            {
                case TutorialManager.eEventSequence.COMIC_STRIP:
                    // The enum overload names the watcher after the sequence, giving an id such as
                    // "step_3_COMIC_STRIP" when three watchers were added before it.
                    AddStepWatcher(OnHideHUD, eventSequence);
                    break;

                case TutorialManager.eEventSequence.TAP_TO_START:
                    StatisticsAnalytics.CustomEvent("Tutorial_BtnPlay");
                    break;

                case TutorialManager.eEventSequence.INTRODUCE_SCIENTIST:
                    AddStepWatcher(OnCenteringOnFirstChar, eventSequence);
                    break;

                case TutorialManager.eEventSequence.GETTING_FREE_GIFT:
                    StatisticsAnalytics.CustomEvent("Tutorial_GetFreeGift");
                    // Finishing the free-gift step also records REGULAR_STEP_END, but only if it
                    // is not already set.
                    if (TutorialManager.IsRegularStepEnd == false)
                    {
                        TutorialManager.SetTutorial(TutorialManager.eEventSequence.REGULAR_STEP_END, true);
                    }
                    break;
                case TutorialManager.eEventSequence.GACHA_AFTER_GIFT:
                    StatisticsAnalytics.CustomEvent("Tutorial_AfterGiftGacha");
                    break;
                case TutorialManager.eEventSequence.TEACH_WAKEUP_CHARACTER:
                    StatisticsAnalytics.CustomEvent("Tutorial_WakeUpCharacter");
                    SingletonBehaviour<GameController>.Instance().IsFirstWakeUpChar = 1;
                    // Hooks the wake-up button in the character info panel. OnClickWakeupButton
                    // records WAKEUP_CHARACTER and removes this listener again.
                    AddWakeupButtonEvent();
                    break;
                case TutorialManager.eEventSequence.WAKEUP_CHARACTER:
                    // The play button comes back and flashes once the character is awake.
                    // SetButtonFlash only acts on an object active in the hierarchy, so the flash
                    // is skipped if a parent is still hidden.
                    SetButtonVisiable(UIMain.m_gamePlayButton, true);
                    SetButtonFlash(UIMain.m_gamePlayButton);
                    break;
                case TutorialManager.eEventSequence.MAKE_A_MINION:
                    UIMain.ShiftHUDMain();
                    StatisticsAnalytics.CustomEvent("Tutorial_Gacha");
                    break;
                case TutorialManager.eEventSequence.TEACH_SKILL:
                    StatisticsAnalytics.CustomEvent("Tutorial_Teach_Skill");
                    // Ends the character-load tracking that OnMainRoomReady subscribes while
                    // TEACH_SKILL is unfinished.
                    SingletonBehaviour<GameController>.Instance().OnLoadCharacterInMainRoom -= OnLoadCharacterInMainRoom;
                    break;

                case TutorialManager.eEventSequence.UNLOCK_NEW_ROOM:
                    StatisticsAnalytics.CustomEvent("Tutorial_UnclockNewRoom");
                    break;

                case TutorialManager.eEventSequence.TEACH_ROOM_GALLERY:
                    // Removing the handler before adding it keeps a single subscription if this
                    // case is reached again after a new Init. OnNewRoomSelected also removes
                    // itself when it fires.
                    MainRoom.onUIRoomSelectedHandler -= OnNewRoomSelected;
                    MainRoom.onUIRoomSelectedHandler += OnNewRoomSelected;
                    break;

                case TutorialManager.eEventSequence.UPGRADE_CHARACTER:
                    StatisticsAnalytics.CustomEvent("Tutorial_UpgradeCharacter");
                    break;

                case TutorialManager.eEventSequence.UPGRADE_ROOM:
                    StatisticsAnalytics.CustomEvent("Tutorial_UpgradeRoom");
                    break;

                case TutorialManager.eEventSequence.TEACH_TRANSITION_ROOM:
                    StatisticsAnalytics.CustomEvent("Tutorial_Teach_TransitionRoom");
                    break;

                case TutorialManager.eEventSequence.TEACH_RANDOM_CHARACTER:
                    // Flashing needs the button to be active, so a hidden random-character button
                    // is left as it is.
                    GameObject go = UIMain.m_randomCharButton;
                    if(go != null)
                    {
                        SetButtonFlash(go);
                    }
                    break;

                case TutorialManager.eEventSequence.USE_RANDOM_CHARACTER:
                    // Using the random character re-enables three buttons. Each one plays its
                    // Normal animation only if it was not already interactable.
                    SetButtonEnable(UIMain.m_randomCharButton, true);
                    SetButtonEnable(UIMain.m_gamePlayButton, true);
                    SetButtonEnable(UIMain.m_roomGalleryButton, true);
                    StatisticsAnalytics.CustomEvent("Tutorial_RandomBtn");
                    break;

                case TutorialManager.eEventSequence.TEACH_MISSION_INFO:
                    // The mission switch listener is only added while SWITCH_MISSION_ICON is
                    // unfinished. OnMainRoomReady adds the same listener when the room is set up
                    // after TEACH_MISSION_INFO.
                    if (TutorialManager.IsSwitchMissionIcon == false)
                    {
                        GameObject go2 = MainRoom.m_charInfoPanel.m_switchButton;
                        AddButtonClickEvent(go2, OnSwitchMissionButtonClick);
                    }
                    break;


                case TutorialManager.eEventSequence.SWITCH_MISSION_ICON:
                    // Finishing the mission icon step ends the guided phase: the scroll is
                    // unlocked and all four main buttons are shown.
                    IsLockCharacterScroll = false;
                    SetButtonVisiable(UIMain.m_gamePlayButton, true);
                    SetButtonVisiable(UIMain.m_randomCharButton, true);
                    SetButtonVisiable(UIMain.m_roomGalleryButton, true);
                    SetButtonVisiable(UIMain.m_characterGachaButton, true);
                    break;
            }
        }

    }

    /// <summary>
    /// Step callback that waits for UIMain, then hides the HUD and locks the scroll. The lock only
    /// holds if the scroll already exists; otherwise the setter drops it.
    /// </summary>
    private void OnHideHUD(TutorialStepWatcher watcher)
    {
        if (UIMain != null)
        {
            UIMain.HideAllHUD();
            IsLockCharacterScroll = true;
            watcher.isDone = true;
        }
    }


    /// <summary>
    /// Public version that does not wait: it also hides the play button, and UIMain must already be
    /// available.
    /// </summary>
    public void SetHUDHide()
    {
        UIMain.HideAllHUD();
        UIMain.ShowPlayButton(false);
        IsLockCharacterScroll = true;
    }

    /// <summary>
    /// Runs on each step until the scroll has loaded every character, then centres the selected
    /// character and finishes.
    /// </summary>
    private void OnCenteringOnFirstChar(TutorialStepWatcher watcher)
    {
        //selected char
        int charID = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
        if (SetCharacterScrollGoto(charID))
        {
            watcher.isDone = true;
        }
    }

    /// <summary>
    /// Fires at most once per subscription, since it unsubscribes before starting the watcher that
    /// centres the scroll. That watcher is named after TEACH_WAKEUP_CHARACTER through the enum
    /// overload.
    /// </summary>
    private void OnNewRoomSelected()
    {
        MainRoom.onUIRoomSelectedHandler -= OnNewRoomSelected;
        AddStepWatcher(OnLockonTorbbit, TutorialManager.eEventSequence.TEACH_WAKEUP_CHARACTER, null, null);
    }

    /// <summary>
    /// Waits for the camera mover to reach the room gallery, then shows the intro popup one second
    /// later. The popup's completion callback records TEACH_ROOM_GALLERY.
    /// </summary>
    private void OnShowTeachRoomGallery(TutorialStepWatcher watcher)
    {
        if (GameCamera.Instance.Mover.IsAtRoomGallery())
        {
            // Invoke finds the method by its name string, so renaming DelayShowTeachRoomGallery
            // would stop the popup without a compile error.
            Invoke("DelayShowTeachRoomGallery", 1.0f);
            watcher.isDone = true;
        }
    }

    private void DelayShowTeachRoomGallery()
    {
        UIEffect.ShowScientistPopup("TXT_ROOM_INTRO", () => {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.TEACH_ROOM_GALLERY, true);
        });
    }

    /// <summary>
    /// Waits until all characters are loaded, then unlocks the scroll and centres a character: the
    /// selected one, or CHAR_ID_MONKEY while the wake-up lesson is not yet taught.
    /// </summary>
    private void OnLockonTorbbit(TutorialStepWatcher watcher)
    {
        if (CharScroll != null && CharScroll.IsAllCharLoaded == true)
        {
            IsLockCharacterScroll = false;

            int charID = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
            if(TutorialManager.IsTeachWakeUpCharacter == false)
            {
                charID = CHAR_ID_MONKEY;
            }
            if (SetCharacterScrollGoto(charID))
            {
                watcher.isDone = true;
            }
        }
    }

    /// <summary>
    /// Invoked by name from OnCheckShowTutorialRandomChar. It runs the random-character lesson only
    /// if the player is still in the main room and has more than two unlocked characters; with
    /// exactly two nothing happens.
    /// </summary>
    private void OnShowTutorialRandChar()
    {
        if(IsAtMainRoom == true)
        {
            TutorialRandomCharacter tutorial = MainRoom.GetComponent<TutorialRandomCharacter>();
            int count = Singleton<CharacterManager>.Instance().GetUnlockCharacterList().Count;
            if (tutorial != null && count > 2)
            {
                tutorial.RunTutorial();
            }
        }
    }

    /// <summary>
    /// Detect fire when player clicked 'Switch Mission Icon' button.
    /// Step2
    /// </summary>
    private void OnSwitchMissionButtonClick()
    {
        // The guard records the step once, and only after TEACH_MISSION_INFO; the listener then
        // removes itself and the spotlight is hidden.
        if (TutorialManager.IsSwitchMissionIcon == false && TutorialManager.IsTeachMissionInfo)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.SWITCH_MISSION_ICON, true);
            RemoveButtonClickEvent(MainRoom.m_charInfoPanel.m_switchButton, OnSwitchMissionButtonClick);
            m_mainRoom.m_charInfoPanel.HideSpotLight();
        }
    }

   
    /// <summary>
    /// Detect fire on randChar button.
    /// Step1
    /// </summary>
    private void OnRandCharButtonClick()
    {
        // Same pattern for the random-character button: it records USE_RANDOM_CHARACTER once
        // TEACH_RANDOM_CHARACTER is done, then drops both the listener and the spotlight.
        if(TutorialManager.IsUseRandomCharacter == false && TutorialManager.IsTeachRandomCharacter)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.USE_RANDOM_CHARACTER, true);
            RemoveButtonClickEvent(UIMain.m_randomCharButton, OnRandCharButtonClick);
            UIMain.HideSpotLight();
        }


    }

    /// <summary>
    /// The first press records TAP_TO_START. Later presses leave the listener in place until
    /// USE_RANDOM_CHARACTER is finished; the next press after that removes it.
    /// </summary>
    private void OnClickPlayButton()
    {
        if (TutorialManager.IsTapToStart == false)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.TAP_TO_START, true);
        }
        else
        {
            //flash for launch random char.
            if(TutorialManager.IsUseRandomCharacter == true)
            {
                RemoveButtonClickEvent(UIMain.m_gamePlayButton, OnClickPlayButton);
            }
        }
    }

    /// <summary>
    /// after wakeup repair.
    /// re check tutorial
    /// </summary>
    /// <param name="watcher"></param>
    private void OnReturnToMainroomWaitForWakeupStep(TutorialStepWatcher watcher)
    {
        // Waits until the player is back in the main room, then starts the wake-up lesson 0.7
        // seconds later by name.
        if(IsAtMainRoom == true)
        {
            Invoke("DelayShowTutorialWakeup", 0.7f);
            watcher.isDone = true;
        }
    }

    private void DelayShowTutorialWakeup()
    {
        TutorialWakeUpCharacter tutorial = MainRoom.GetComponent<TutorialWakeUpCharacter>();
        // The static IsRunning check stops a second run from starting while one is still active.
        if (tutorial != null && TutorialWakeUpCharacter.IsRunning == false)
        {
            tutorial.RunTutorial();
        }
    }



    /// <summary>
    /// Same wait-then-delay pattern with a 0.5 second delay. The unlocked-count check happens in
    /// OnShowTutorialRandChar when the delay ends.
    /// </summary>
    private void OnCheckShowTutorialRandomChar(TutorialStepWatcher watcher)
    {
        if(IsAtMainRoom == true)
        {
            Invoke("OnShowTutorialRandChar", 0.5f);
            watcher.isDone = true;
        }
    }

    /// <summary>
    /// Invoked by name one second after the main room is reached. It plays the scientist animation
    /// and shows a bottom message; clicking the message closes it, records TEACH_MISSION_INFO,
    /// resets all missions and unlocks mission info in the room.
    /// </summary>
    private void OnShowTeachMissionInfo()
    {
        if (MainRoom != null)
        {
            MainRoom.ScientistPlay("scientist_crazy_wave", true);
            UIScientistBottomMessage popup = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UIScientistBottomMessage>("UIScientistBottomMessageBlackBG");
            if (popup != null)
            {
                popup.SetMessageKey("TXT_TUTORIAL_TEACH_MISSION_INFO");
                popup.OnClick = () =>
                {
                    // Unity's bool conversion is false for a destroyed object, so an already
                    // destroyed popup skips DestroyUI. Clearing the captured variable makes any
                    // later click skip it too.
                    if(popup)
                    {
                        SingletonBehaviour<UIManager>.Instance().DestroyUI(popup.gameObject, true);
                        popup = null;
                    }

                    TutorialManager.SetTutorial(TutorialManager.eEventSequence.TEACH_MISSION_INFO, true);
                    MissionManager.ResetAll();
                    MainRoom.OnUnlockMissionInfo();
                };
            }
        }
    }

    /// <summary>
    /// Center specific character at character scroll.
    /// </summary>
    /// <param name="charID"></param>
    /// <returns></returns>
    private bool SetCharacterScrollGoto(int charID)
    {

        // Returns false while the scroll is missing or still loading. Watcher callbacks use this
        // to stay unfinished and try again on a later step.
        if (CharScroll != null && CharScroll.IsAllCharLoaded == true)
        {
            CharScroll.SetToTube(charID);
            return true;
        }
        return false;
    }

    #region UI_SET_STATUS_FUNC

    /// <summary>
    /// set button to 'Flash'
    /// The button must be active in hierarchy.
    /// </summary>
    public void SetButtonFlash(GameObject btnObj)
    {
        // Inactive buttons are not touched, so a caller that wants a hidden button to flash must
        // show it first.
        if (btnObj != null && btnObj.activeInHierarchy == true)
        {
            SetButtonStauts(btnObj, BUTTON_STAUTS_FLASH);
        }
    }

    /// <summary>
    /// Fires the trigger only when layer 0 is not already in the state with that name, so repeated
    /// calls do not restart the animation. btnObj must not be null, and a button without an
    /// Animator is left alone.
    /// </summary>
    public void SetButtonStauts(GameObject btnObj, string name)
    {
        Animator anim = btnObj.GetComponent<Animator>();
        if (anim != null)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName(name) == false)
            {
                anim.SetTrigger(name);
            }
        }

    }

    /// <summary>
    /// if visiable = false , make button hidden
    /// </summary>
    /// <param name="btnObj"></param>
    /// <param name="flag"></param>
    public void SetButtonVisiable(GameObject btnObj, bool flag)
    {
        // Compares with activeInHierarchy rather than activeSelf. Under an inactive parent, a
        // request to show still calls SetActive(true), while a request to hide is skipped.
        if (btnObj != null && btnObj.activeInHierarchy != flag)
        {
            btnObj.SetActive(flag);
        }


    }

    /// <summary>
    /// if enable = false , diable button touch
    /// </summary>
    /// <param name="btnObj"></param>
    /// <param name="flag"></param>
    public void SetButtonEnable(GameObject btnObj, bool flag)
    {
        if (btnObj != null)
        {
            Button btn = btnObj.GetComponent<Button>();
            // Nothing happens when the Button is already in the requested state, so the Normal or
            // Disabled animation only plays on a real change. The animation is triggered before
            // interactable is updated.
            if (btn != null && btn.interactable != flag)
            {
                if (flag)
                {
                    SetButtonStauts(btnObj, BUTTON_STAUTS_NORMAL);
                }
                else
                {
                    SetButtonStauts(btnObj, BUTTON_STAUTS_DISABLED);
                }
                btn.interactable = flag;
            }
        }
    }

    /// <summary>
    /// Null objects and objects without a Button are ignored. Nothing here stops the same handler
    /// from being added more than once.
    /// </summary>
    public void AddButtonClickEvent(GameObject btnObj, UnityEngine.Events.UnityAction handler)
    {
        if (btnObj != null)
        {
            Button btn = btnObj.GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(handler);
            }
        }
    }

    /// <summary>
    /// Method-group handlers compare equal when the same method on this instance is passed, which
    /// lets this removal match the earlier AddButtonClickEvent call.
    /// </summary>
    public void RemoveButtonClickEvent(GameObject btnObj, UnityEngine.Events.UnityAction handler)
    {
        if (btnObj != null)
        {
            Button btn = btnObj.GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.RemoveListener(handler);
            }
        }
    }

    #endregion
    /************* functions for common event watcher and steps END *************/



    /************* functions for specific event watcher and steps START *************/


    private void OnGlobalCheck(TutorialStepWatcher watcher)
    {
        // Each of the three set-ups runs on the first pass where its object exists, guarded by its
        // own flag. The global watcher ends once all three have run.
        if (m_isUIMainReady == false && UIMain != null)
        {

            // The UIMain set-up is delayed by one frame's duration through Invoke. The flag is set
            // at once so the call is not scheduled twice.
            Invoke("OnUIMainReady", Time.deltaTime);
            m_isUIMainReady = true;
        }

        if (m_isMainRoomReady == false && MainRoom != null)
        {
            OnMainRoomReady();
            m_isMainRoomReady = true; 
            
        }

        // Needs both the main room and its scroll; OnCharScrollReady then reads the same scroll
        // through CharScroll.
        if (m_isCharScrollReady == false && MainRoom != null && MainRoom.m_charsScroll != null)
        {
            OnCharScrollReady();
            m_isCharScrollReady = true;
        }

        if (m_isUIMainReady && m_isMainRoomReady && m_isCharScrollReady)
        {
            watcher.isDone = true;
        }
    }

    /****** UIMain watcher function START ******/
    private void OnUIMainReady()
    {
        // Everything below is skipped once USE_RANDOM_CHARACTER is finished, so a player past that
        // step gets no tutorial button listeners or UIMain watchers.
        if (TutorialManager.IsUseRandomCharacter == false)
        {
            if(TutorialManager.IsTeachRoomGallery == false)
            {
                UIMain.HideAllHUD();
            }
            

            AddButtonEvents();

            // stepInterval is set to one frame's duration. OnSetUpUIMain only marks this watcher
            // done after SWITCH_MISSION_ICON is finished.
            TutorialStepWatcher watcher = AddStepWatcher(OnSetUpUIMain, "UIMain", null, null);
            watcher.stepInterval = Time.deltaTime;


            // Status watcher on the UIMain object; its onEnable runs OnUIMainEnable.
            TutorialStautsWatcher tsw2 = TutorialStautsWatcher.AddWatcher(UIMain.gameObject, "UIMain");
            tsw2.onEnable = OnUIMainEnable;
        }


    }

    /// <summary>
    /// While SELECT_NEW_ROOM is unfinished, it highlights the room gallery button before the
    /// gallery lesson and the select-room button after it.
    /// </summary>
    private void OnUIMainEnable(TutorialStautsWatcher watcher)
    {
        if (TutorialManager.IsSelectNewRoom == false)
        {
            //Add button click event to btn.
            AddButtonClickEvent(UIMain.m_selectRoomButton, OnClickSelectRoomButton);

            if (TutorialManager.IsTeachRoomGallery == false)
            {
                SetButtonFlash(UIMain.m_roomGalleryButton);
                SetButtonVisiable(UIMain.m_selectRoomButton, false);
            }
            else
            {
                SetButtonVisiable(UIMain.m_selectRoomButton, true);
                SetButtonFlash(UIMain.m_selectRoomButton);
            }
        }
    }

    /// <summary>
    /// Needs the main room and its info panel to exist. It is called both when
    /// TEACH_WAKEUP_CHARACTER finishes and from OnMainRoomReady when that lesson was taught but not
    /// yet completed.
    /// </summary>
    private void AddWakeupButtonEvent()
    {
        AddButtonClickEvent(MainRoom.m_charInfoPanel.m_cooldownInfo.m_Button.gameObject, OnClickWakeupButton);
    }

    /// <summary>
    /// Removes itself so the step is recorded once, then unlocks the scroll and hides the cooldown
    /// spotlight.
    /// </summary>
    private void OnClickWakeupButton()
    {
        RemoveButtonClickEvent(MainRoom.m_charInfoPanel.m_cooldownInfo.m_Button.gameObject, OnClickWakeupButton);
        TutorialManager.SetTutorial(TutorialManager.eEventSequence.WAKEUP_CHARACTER, true);
        IsLockCharacterScroll = false;
        m_mainRoom.m_charInfoPanel.m_cooldownInfo.HideSpotLight();
    }

    /// <summary>
    /// The play button always gets OnClickGameplayButton, and also gets OnClickPlayButton while
    /// REGULAR_STEP_END is unfinished. The random-character listener is only added while
    /// USE_RANDOM_CHARACTER is unfinished.
    /// </summary>
    private void AddButtonEvents()
    {
        AddButtonClickEvent(UIMain.m_gamePlayButton, OnClickGameplayButton);

        if (TutorialManager.IsUseRandomCharacter == false)
        {
            GameObject btnObj = UIMain.m_randomCharButton;
            AddButtonClickEvent(btnObj, OnRandCharButtonClick);
        }

        if(TutorialManager.IsRegularStepEnd == false)
        {
            GameObject btnObj2 = UIMain.m_gamePlayButton;
            AddButtonClickEvent(btnObj2, OnClickPlayButton);
        }
    }

    public void HideButtonOnWakeUpCharacter()
    {
        SetButtonVisiable(UIMain.m_gamePlayButton, false);
        SetButtonVisiable(UIMain.m_roomGalleryButton, false);
    }
    /// <summary>
    /// Works out the button states from the tutorial flags each time it runs. For the play button,
    /// the else-if chain follows tutorial progress and the first matching stage wins. For example,
    /// with INTRODUCE_SCIENTIST and TAP_TO_START finished and MAKE_A_MINION not, only the second
    /// branch runs, which shows and flashes the button without a spotlight. Away from the main
    /// room, the play button is hidden.
    /// </summary>
    private void OnSetUpUIMain(TutorialStepWatcher watcher)
    {
        if (UIMain != null)
        {
            GameObject btnObj_PlayGame = UIMain.m_gamePlayButton;
            bool isAtMainRoom = IsAtMainRoom;
            if (btnObj_PlayGame != null)
            {
                if (isAtMainRoom == true)
                {
                    if (TutorialManager.IsIntroduceScientist == false)
                    {
                        SetButtonVisiable(btnObj_PlayGame, false);

                    }
                    else
                    {
                        // scientist appear
                        if (TutorialManager.IsIntroduceScientist == true && TutorialManager.IsTapToStart == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                            SetButtonFlash(btnObj_PlayGame);
                            UIMain.ShowSpotLight(btnObj_PlayGame.transform.localPosition, 3.5f);
                        }
                        else if (TutorialManager.IsIntroduceScientist == true && TutorialManager.IsMakeMinion == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                            SetButtonFlash(btnObj_PlayGame);
                        }
                        else if (TutorialManager.IsMakeMinion == true && TutorialManager.IsSelectCharacter == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                        }
                        else if (TutorialManager.IsSelectCharacter == true && TutorialManager.IsUnlockNewRoom == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                            SetButtonFlash(btnObj_PlayGame);
                        }
                        else if (TutorialManager.IsUnlockNewRoom == true && TutorialManager.IsTeachRoomGallery == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                        }
                        else if (TutorialManager.IsTeachRoomGallery == true && TutorialManager.IsSelectNewRoom == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                        }
                        else if(TutorialManager.IsTeachRoomGallery == true && TutorialManager.IsTeachWakeUpCharacter == false)
                        {
                            SetButtonVisiable(btnObj_PlayGame, isAtMainRoom);
                            IsLockCharacterScroll = true;
                        }
                        else if(TutorialManager.IsTeachWakeUpCharacter == true && TutorialManager.IsWakeUpCharacter == false)
                        {
                            m_mainRoom.m_charInfoPanel.m_cooldownInfo.ShowSpotLightAtPos();
                            IsLockCharacterScroll = true;
                            SetButtonVisiable(btnObj_PlayGame, false);
                        }
                        else if(TutorialManager.IsTeachRandomCharacter == true && TutorialManager.IsUseRandomCharacter == false)
                        {
                            // PlayerPrefs.GetInt returns 0 for a missing key, so this spotlight
                            // shows once per device; the stored 1 prevents it after that.
                            if (PlayerPrefs.GetInt("SpotLightRandomChar") == 0)
                            {
                                UIMain.ShowSpotLight(UIMain.m_randomCharButton.transform.localPosition, 1.0f); // delay 1 sec to avoid camera threshold.
                                UIMain.ShowSpotButton();
                                PlayerPrefs.SetInt("SpotLightRandomChar", 1);
                                PlayerPrefs.Save();
                            }
                        }
                        else if(TutorialManager.IsTeachMissionInfo == true && TutorialManager.IsSwitchMissionIcon == false)
                        {
                            m_mainRoom.m_charInfoPanel.ShowMissionBtnSpotLight();
                            SetButtonVisiable(btnObj_PlayGame, false);
                        }
                    }
                }
                else
                {
                    SetButtonVisiable(btnObj_PlayGame, false);
                }
            }

            GameObject btnObj_RoomGallery = UIMain.m_roomGalleryButton;
            if(isAtMainRoom)
            {
                // In the main room, the gallery button is shown only once TEACH_ROOM_GALLERY is
                // finished. Outside the main room it is left unchanged here.
                SetButtonVisiable(btnObj_RoomGallery, TutorialManager.IsTeachRoomGallery);
            }
            


            GameObject btnObj_GachaCharh = UIMain.m_characterGachaButton;
            // The gacha button needs both REGULAR_STEP_END and the main room.
            SetButtonVisiable(btnObj_GachaCharh, TutorialManager.IsRegularStepEnd && isAtMainRoom);

            GameObject btnObj_randChar = UIMain.m_randomCharButton;
            // During the wake-up lesson, the gallery and gacha buttons are hidden whatever was set
            // above. Otherwise the random-character button follows its own chain of stages.
            if (TutorialManager.IsTeachWakeUpCharacter == true && TutorialManager.IsWakeUpCharacter == false)
            {
                SetButtonVisiable(btnObj_RoomGallery, false);
                SetButtonVisiable(btnObj_GachaCharh, false);
            }
            else
            {
                // GamePlay Button , RoomGallery Button , GachaButton ,
                if (TutorialManager.IsTeachRandomCharacter == false)
                {
                    SetButtonVisiable(btnObj_randChar, false);
                }
                else if (TutorialManager.IsTeachRandomCharacter == true && TutorialManager.IsUseRandomCharacter == false)
                {
                    SetButtonVisiable(btnObj_randChar, isAtMainRoom);
                    SetButtonFlash(btnObj_randChar);
                }
                else if (TutorialManager.IsUseRandomCharacter == true && TutorialManager.IsTeachMissionInfo == false)
                {
                    SetButtonStauts(btnObj_randChar, BUTTON_STAUTS_NORMAL);
                    SetButtonEnable(btnObj_RoomGallery, isAtMainRoom);
                }
                else if (TutorialManager.IsTeachMissionInfo == true && TutorialManager.IsSwitchMissionIcon == false)
                {
                    SetButtonVisiable(btnObj_randChar, false);
                    SetButtonVisiable(btnObj_RoomGallery, false);
                    SetButtonVisiable(btnObj_GachaCharh, false);
                }
            }

            // room gallery
            if (TutorialManager.IsTeachRandomCharacter == false && m_isMainRoomReady == true)
            {
                MainRoom.RoomGallery.IsLockScroll = !TutorialManager.IsTeachWakeUpCharacter;
            }

            SetRoomGalleryUI();

            // This is the only way this watcher finishes: it stays active until
            // SWITCH_MISSION_ICON is finished.
            if (TutorialManager.IsSwitchMissionIcon == true)
            {
                watcher.isDone = true;
            }
        }
    }

    /// <summary>
    /// Also invoked by name after the gallery scroll stops. It hides the select-room button until
    /// the gallery lesson, then shows, flashes and spotlights it until SELECT_NEW_ROOM is finished;
    /// after that it leaves the button alone.
    /// </summary>
    private void SetRoomGalleryUI()
    {
        if (TutorialManager.IsTeachRoomGallery == false)
        {
            SetButtonVisiable(UIMain.m_selectRoomButton, false);
        }
        else if (TutorialManager.IsTeachRoomGallery == true && TutorialManager.IsSelectNewRoom == false)
        {
            SetButtonVisiable(UIMain.m_selectRoomButton, true);
            SetButtonFlash(UIMain.m_selectRoomButton);
            UIMain.ShowSpotLight(UIMain.m_selectRoomButton.transform.localPosition, 2.0f);
        }
    }

    private void OnClickSelectRoomButton()
    {
  
        // UNLOCK_NEW_ROOM is recorded before SELECT_NEW_ROOM, so a click that skips ahead still
        // records both in order.
        if (TutorialManager.IsUnlockNewRoom == false)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.UNLOCK_NEW_ROOM, true);
        }


        if(TutorialManager.IsSelectNewRoom == false)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.SELECT_NEW_ROOM, true);
            UIMain.HideSpotLight();
        }
    }

    /// <summary>
    /// Clears m_isFirstLoading and hides any spotlight on every press.
    /// </summary>
    private void OnClickGameplayButton()
    {
        m_isFirstLoading = false;
        UIMain.HideSpotLight();
    }

    /****** UIMain watcher function END ******/




    /****** mainroom watcher function START ******/
    private void OnMainRoomReady()
    {
        // This assignment replaces any earlier onRoomLoadOver handler on the room.
        MainRoom.onRoomLoadOver = OnMainRoomLoadOver;

        // Character loads are only tracked while TEACH_SKILL is unfinished. The subscription is
        // removed when TEACH_SKILL finishes, or by the handler itself.
        if (TutorialManager.IsTeachSkill == false)
        {
            SingletonBehaviour<GameController>.Instance().OnLoadCharacterInMainRoom += OnLoadCharacterInMainRoom;
        }

        if(MainRoom.RoomGallery != null)
        {
            MainRoom.RoomGallery.m_scroll.onScrollMoveStop += OnRoomScrollMoveStop;
        }

        // Re-installs the wake-up listener for a player who was taught the step but has not done
        // it.
        if (TutorialManager.IsWakeUpCharacter == false && TutorialManager.IsTeachWakeUpCharacter == true)
        {
            AddWakeupButtonEvent();
        }

        if (TutorialManager.IsSwitchMissionIcon == false && TutorialManager.IsTeachMissionInfo == true)
        {
            GameObject go2 = MainRoom.m_charInfoPanel.m_switchButton;
            AddButtonClickEvent(go2, OnSwitchMissionButtonClick);
        }
    }

    /// <summary>
    /// Unsubscribes itself on the first load after TEACH_WAKEUP_CHARACTER or UNLOCK_NEW_ROOM is
    /// finished.
    /// </summary>
    private void OnLoadCharacterInMainRoom(CharacterManager.CharacterInfo info)
    {

        if (TutorialManager.IsTeachWakeUpCharacter == true || TutorialManager.IsUnlockNewRoom == true)
        {
            SingletonBehaviour<GameController>.Instance().OnLoadCharacterInMainRoom -= OnLoadCharacterInMainRoom;
            return;
        }

        if (info.IsColdDown())
        {
        }

    }

    /// <summary>
    /// Cancelling the pending call first means several stops before it fires lead to one
    /// SetRoomGalleryUI call, made after one frame's duration.
    /// </summary>
    private void OnRoomScrollMoveStop()
    {
        CancelInvoke("SetRoomGalleryUI");
        Invoke("SetRoomGalleryUI", Time.deltaTime);
    }

    /// <summary>
    /// Runs through the room's onRoomLoadOver each time the main room finishes loading.
    /// </summary>
    private void OnMainRoomLoadOver()
    {
        CheckTutorialOnMainRoomReady();
    }



    /// <summary>
    /// 
    /// when back to main room , check which part to teach.
    /// </summary>
    private void CheckTutorialOnMainRoomReady()
    {
        // After a new room is unlocked but before the gallery lesson, the gallery opens at the
        // stored first gacha room index (-1 if none was stored), and a watcher waits for the
        // camera to arrive there. After the gallery lesson, a wake-up watcher starts only if the
        // current character is cooling down.
        if(TutorialManager.IsUnlockNewRoom == true)
        {
            if(TutorialManager.IsTeachRoomGallery == false)
            {
                int gachaRoomIndex = PlayerPrefs.GetInt(KEY_FIRST_GACHAED_ROOM, -1);
                MainRoom.ShowRoomGallery(gachaRoomIndex);
                AddStepWatcher(OnShowTeachRoomGallery, "ShowTechRoomGallery", null, null);
            }
            else
            {
                if(TutorialManager.IsSelectNewRoom == false && TutorialManager.IsTeachRoomGallery == true)
                {
                    //no need to learning. just clear cd to learn
                    CharacterManager.CharacterInfo info = MainRoom.charStage.CurrentCharacterInfo;
                    if (info.IsColdDown())
                    {
                        AddStepWatcher(OnReturnToMainroomWaitForWakeupStep, "WaitForWakeupTutorial", null, null);
                    }
   
                }
                else if(TutorialManager.IsTeachWakeUpCharacter == false && TutorialManager.IsSelectNewRoom == true)
                {
                    CharacterManager.CharacterInfo info = MainRoom.charStage.CurrentCharacterInfo;
                    if (info.IsColdDown())
                    {
                        AddStepWatcher(OnReturnToMainroomWaitForWakeupStep, "WaitForWakeupTutorial", null, null);
                    }
                }
            }

        }

        // Separately, one of three later stages is checked, in progress order. If the wake-up
        // lesson was taught but not finished, its TEACH_WAKEUP_CHARACTER flag is set back to false
        // so the lesson is given again.
        if (TutorialManager.IsTeachWakeUpCharacter == true && TutorialManager.IsWakeUpCharacter == false)
        {
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.TEACH_WAKEUP_CHARACTER, false);
        }
        else if (TutorialManager.IsWakeUpCharacter == true && TutorialManager.IsTeachRandomCharacter == false)
        {
            // The random-character watcher is added only when nothing is stored under this key and
            // more than two characters are unlocked.
            string lable = "WaitForRandomCharTutorial";
            TutorialStepWatcher watcher = GetStepWatcher(lable);
            if (watcher == null)
            {
                CharacterManager.CharacterInfo info = CharScroll.m_charStage.CurrentCharacterInfo;
                if (Singleton<CharacterManager>.Instance().GetUnlockedCount() > 2)
                {
                    AddStepWatcher(OnCheckShowTutorialRandomChar, "WaitForRandomCharTutorial", null, null);
                }

            }
        
        }
        else if(TutorialManager.IsUseRandomCharacter == true && TutorialManager.IsTeachMissionInfo == false)
        {
            // Waits for the main room, then shows the mission info lesson one second later.
            AddStepWatcher((TutorialStepWatcher stepWatcher) =>
            {
                 if (IsAtMainRoom == true)
                 {
                     Invoke("OnShowTeachMissionInfo", 1.0f);
                     stepWatcher.isDone = true;
                 }
             }, "WaitForMissionTutorial", null, null);
        }

 
    }

    /// <summary>
    /// Check Waiting isMainRoomActive
    /// </summary>
    public static bool IsAtMainRoom
    {
        // Returns false when there is no instance or no main room; otherwise returns the room's
        // IsStayHere.
        get
        {
            if( Instance != null && Instance.MainRoom != null)
            {
                return Instance.MainRoom.IsStayHere;
            }
            return false;
        }
    }

    /// <summary>
    /// Stores the gallery index of the named room so CheckTutorialOnMainRoomReady can open the
    /// gallery there. It does nothing when there is no instance or no gallery, and stores whatever
    /// GetRoomIndexByName returns.
    /// </summary>
    public static void SetFirstGachaedRoom(string roomName)
    {
        if(Instance != null && Instance.MainRoom.RoomGallery != null)
        {
            int index = Instance.MainRoom.RoomGallery.GetRoomIndexByName(roomName);
            PlayerPrefs.SetInt(KEY_FIRST_GACHAED_ROOM, index);
        }
    }

    /****** mainroom watcher function END ******/


    /****** CharScroll watcher function START ******/

    private void OnCharScrollReady()
    {

        // Each time the scroll is enabled, OnCharScrollEnabled starts a new CharScrollLockon
        // watcher.
        m_sw_charScroll = TutorialStautsWatcher.AddWatcher(CharScroll.gameObject, "sw_charScroll");
        m_sw_charScroll.onEnable = OnCharScrollEnabled;
    }


    private void OnCharScrollEnabled(TutorialStautsWatcher watcher)
    {

        // The id takes a fresh counter value, so each enable adds its own entry even with the same
        // name.
        TutorialStepWatcher sw = AddStepWatcher(OnCharScrollLoaded, "CharScrollLockon", null, null);
    }

    /// <summary>
    /// Ends at once when the regular steps are over or the scroll is inactive. Otherwise it waits
    /// until every character is loaded, positions the scroll once, and ends.
    /// </summary>
    private void OnCharScrollLoaded(TutorialStepWatcher watcher)
    {
        if(TutorialManager.IsRegularStepEnd == true || CharScroll.gameObject.activeInHierarchy == false)
        {
            watcher.isDone = true;
            return;
        }

        if (CharScroll.IsAllCharLoaded == true)
        {
            OnSetCharScroll();
            watcher.isDone = true;
        }
    }

    /// <summary>
    /// Does nothing after GET_FREE_GIFT. Before the wake-up lesson, the scroll is locked and
    /// centred by stage: CHAR_ID_CAT (107) while MAKE_A_MINION is unfinished, and CHAR_ID_MONKEY
    /// (127) after it.
    /// </summary>
    private void OnSetCharScroll()
    {
        if (TutorialManager.IsGetFreeGift == true)
        {
            return;
        }


        int charID = -1;
        if (TutorialManager.IsTeachWakeUpCharacter == false)
        {
            IsLockCharacterScroll = true;
            if (TutorialManager.IsMakeMinion == false)
            {
                charID = CHAR_ID_CAT;
                CharScroll.SetToTube(charID);
            }
            else if (TutorialManager.IsMakeMinion == true && TutorialManager.IsGetFreeGift == false)
            {
                charID = CHAR_ID_MONKEY;
                CharScroll.SetToTube(charID);
            }

        }
        else
        {
            // During the wake-up lesson the selected character is centred, as OnLockonTorbbit does.
            charID = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
            CharScroll.SetToTube(charID);
        }
    }

    /****** CharScroll watcher function END ******/

    /************* functions for specific event watcher and steps END *************/




    /************* functions for step watcher START *************/

    public TutorialStepWatcher AddStepWatcher(Action<TutorialStepWatcher> onRunning, TutorialManager.eEventSequence evt = TutorialManager.eEventSequence.START, Action<TutorialStepWatcher> onStart = null, Action<TutorialStepWatcher> onEnd = null)
    {
        // The sequence's enum name becomes the watcher name; the default START gives ids ending in
        // "_START".
        return AddStepWatcher(onRunning, evt.ToString(), onStart, onEnd);
    }

    /// <summary>
    /// Adds a TutorialStepWatcher component to this object. For example, with m_watcherId at 4 and
    /// name "UIMain", the id is "step_4_UIMain" and the counter becomes 5. onStart replaces any
    /// existing handler, while onEnd is chained ahead of RemoveWatcher, so the caller's end handler
    /// runs first. Init resets the counter together with a new dictionary, so Add never sees a
    /// duplicate key.
    /// </summary>
    public TutorialStepWatcher AddStepWatcher(Action<TutorialStepWatcher> onRunning, string name, Action<TutorialStepWatcher> onStart = null, Action<TutorialStepWatcher> onEnd = null)
    {
        TutorialStepWatcher sw = gameObject.AddComponent<TutorialStepWatcher>();
        string id = "step_" + m_watcherId + "_"+ name;
        sw.id = id;
        sw.onRunning = onRunning;
        if(onStart != null)
            sw.onStart = onStart;
        if (onEnd != null)
            sw.onEnd += onEnd;

        // remove from dic
        sw.onEnd += RemoveWatcher;

        watcherDic.Add(id, sw);
        m_watcherId++;
        return sw;
    }

    /// <summary>
    /// Looks the key up exactly as given, so the caller must pass a full id; returns null when it
    /// is absent.
    /// </summary>
    public TutorialStepWatcher GetStepWatcher(string name)
    {
        if (watcherDic.ContainsKey(name) == true)
        {
            return watcherDic[name];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Ignores null watchers and ids already removed, so a repeated onEnd has no effect.
    /// </summary>
    public void RemoveWatcher(TutorialStepWatcher watcher)
    {
        if (watcher != null && watcherDic.ContainsKey(watcher.id))
        {
            watcherDic.Remove(watcher.id);
        }
    }


    #region 臨時做的教學紀錄

    /// <summary>
    /// Logs failure analytics for the active room. Every room logs "Tutorial_&lt;English
    /// name&gt;_Fail", and before MAKE_A_MINION the three named rooms also log their own event; for
    /// example, Boxing Brim gives "Tutorial_BoxingFail" and "Tutorial_Boxing Brim_Fail". Nothing is
    /// logged when the room has no RoomInfo.
    /// </summary>
    public static void OnUITeachInRoomShow()
    {
        // log activity
        Room room = SingletonBehaviour<RoomLoader>.Instance().GetActiveRoom();
        RoomManager.RoomInfo info = Singleton<RoomManager>.Instance().GetRoomInfo(room.GetRoomID());
        if (info != null)
        {

            string roomCN = info.m_enName;
            if (TutorialManager.IsMakeMinion == false)
            {
                switch(roomCN)
                {
                    case ROOM_BOXINGRING:
                        StatisticsAnalytics.CustomEvent("Tutorial_BoxingFail");
                        break;
                    case ROOM_BARRELBLAST:
                        StatisticsAnalytics.CustomEvent("Tutorial_BarrelBlastFail");
                        break;
                    case ROOM_SLIMEROOM:
                        StatisticsAnalytics.CustomEvent("Tutorial_SlimeFail");
                        break;
                }
                
            }
            StatisticsAnalytics.CustomEvent("Tutorial_" + roomCN + "_Fail");
        }
    }

    /// <summary>
    /// Static entry point; it does nothing when no instance exists.
    /// </summary>
    public static void OnShowSpeechPopup(String key)
    {
        if(Instance != null)
        {
            Instance.OnSpeechPopup(key);
        }
    }

    /// <summary>
    /// Maps speech keys to analytics events. TXT_TUTORIAL_TRANSITION_INTRO and any unknown key log
    /// nothing.
    /// </summary>
    public void OnSpeechPopup(string key)
    {
        switch(key)
        {
            case "TXT_COOLDOWN_INTRO":
                StatisticsAnalytics.CustomEvent("Tutorial_CoolDown");
                break;

            case "TXT_TUTORIAL_PASSED_3_ROOMS":
                StatisticsAnalytics.CustomEvent("Tutorial_NoFreeReset");
                break;

            case "TXT_TUTORIAL_TRANSITION_INTRO":
                break;

            case "TXT_TUTORIAL_RANDOM_CHARACTER":
                StatisticsAnalytics.CustomEvent("Tutorial_RandomChar");
                break;

        }
    }

    #endregion
    /************* functions for step watcher END *************/

}
