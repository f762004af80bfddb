/*
 * Runs the main hub room. It keeps the character picked in the character scroll, starts a run with
 * it, shows and ends that character's rest cooldown, and switches the side view between the
 * character info panel and the mission panel. Scroll, info-panel, room-loader, mission and
 * room-gallery events arrive as callbacks wired in Awake. All of them feed shared state such as
 * m_characterInfo, m_characterIsRuning and m_characterIsCooldown. View switches do not resize the
 * camera or tint the vignette at once. They set a target orthographic size or alpha plus a flag,
 * and Update eases toward that target each frame.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class MainRoom : Room {

	private const float DEFAULT_ZOOM_VALUE = 4.8f;
	/// <summary>
	/// Orthographic size that Update eases the main camera toward while m_isZooming is set. It is
	/// 4.8 for the character view and 4 for the mission view.
	/// </summary>
	private float m_targetZoomValue = DEFAULT_ZOOM_VALUE;
	private const float MISSIONS_ZOOM_VALUE = 4;

	public const string KEY_DOCTOR_ANIM_IDLE = "scientist_crazy_idle";
	public const string KEY_DOCTOR_ANIM_MAD = "scientist_crazy_mad";
	public const string KEY_DOCTOR_ANIM_WAVE = "scientist_crazy_wave";
	public const string KEY_DOCTOR_ANIM_POINT = "scientist_crazy_point";
	/// <summary>
	/// The dance key has no number of its own. Callers append 1, 2 or 3 to it at random.
	/// </summary>
	public const string KEY_DOCTOR_ANIM_DANCE = "scientist_crazy_dance";

	public CharacterManager.CharacterInfo CurrentCharacterInfo
	{
		get{ return m_characterInfo;}
	}

	private const string ROOM_ACTION_NAME_LOAD_CHARACTER = "LoadCharacter";

	[SerializeField]
	private GameObject m_floor;

	[SerializeField]
	private Transform m_posCharacterSpawn;
    
	[SerializeField]
	private Transform m_SuckPoint;
    
	[SerializeField]
	public SkeletonAnimation m_scientist;

	[SerializeField]
	public GameObject m_scientistWarnning;

	[SerializeField]
	public CharInfo m_charInfoPanel;

	[SerializeField]
	private AudioClip m_soundWakeup;

	[SerializeField]
	private AudioClip m_soundZoomOut;

	[SerializeField]
	private AudioClip m_soundZoomIn;

	[SerializeField]
	private GalssBroken m_glassBroken;

	[SerializeField]
	private MainCapsule m_mainCapsule;

	[SerializeField]
	private LogoScreen m_logoScreen;

	private bool m_isZooming;

	[SerializeField]
	private GameObject m_vignette;

	private bool m_isFadingVignette;
	private float m_targetVignetteAlpha;

	public CharsScroll m_charsScroll;
	public UIMissionInfoPanel m_missnionPanel;

	/// <summary>
	/// Cached transform of m_charsScroll, filled lazily by CharsScrollNode.
	/// </summary>
	private Transform m_charsScrollNode;

	public CharStage charStage;
   
	public Transform CharsScrollNode
	{
		get 
		{
			// The transform is looked up once and reused. If no scroll is assigned, it stays null
			// and the getter returns null.
			if( m_charsScrollNode == null && m_charsScroll != null )
				m_charsScrollNode = m_charsScroll.transform;
			return m_charsScrollNode;
		}
	}
		
	/// <summary>
	/// True only when no trip into the room gallery is pending and the game camera's mover reports
	/// it is at the main room.
	/// </summary>
	public bool IsStayHere{ get{ return !isGoingToRoomGallery && GameCamera.Instance.Mover.IsAtMainRoom();} }

	public bool IsCharsScrollActivity
	{
		get
		{
			// Without a scroll node, the scroll counts as inactive and setting the value does
			// nothing.
			if(CharsScrollNode != null)
				return CharsScrollNode.gameObject.activeInHierarchy;

			return false;
		}
		set 
		{
			if( CharsScrollNode != null )
				CharsScrollNode.gameObject.SetActive(value);
		}
	}

	private UIMain m_uiMian { get { return SingletonBehaviour<UIManager>.Instance().MainUI(); } }

	private CharacterManager.CharacterInfo m_characterInfo;
	private RoomAction m_loadCharacterRoomAction;
	/// <summary>
	/// Set when a run starts and cleared when a character is selected, on enable and on return to
	/// the room. StartGame checks it so repeated taps cannot start a second run.
	/// </summary>
	private bool m_characterIsRuning = false;
	/// <summary>
	/// Marks that the selected character was resting, so the next OnCoolDownEnd plays the wake-up
	/// animation, effect and sound once and then clears the flag.
	/// </summary>
	private bool m_characterIsCooldown = false;

	[SerializeField]
	private GameObject m_vfxWakeup;

	private bool isOnScrollDraging;

    #region Scientist
    public void ScientistPlay(string ani, bool loop)
    {
        if (m_scientist != null)
        {
            // Clearing every track first means the new clip replaces whatever was playing instead
            // of blending on top of it.
            m_scientist.state.ClearTracks();
            m_scientist.state.SetAnimation(0, ani, loop);
        }
    }

    public void SetScientistWarnning(bool isActive)
    {
		if(m_scientistWarnning != null)
        	m_scientistWarnning.SetActive(isActive);
    }
        
    private UISpeechBubble m_speechBubble;
	public void ShowSpeechBubble(string textKey)
	{
		if (m_speechBubble != null)
		{
			m_speechBubble.SetTextKey(textKey);
			m_speechBubble.gameObject.SetActive(true);
		}
	}

	public void HideSpeechBubble()
	{
		if(m_speechBubble != null)
		{
			m_speechBubble.gameObject.SetActive(false);
		}
	}

	private void InitSpeechBubble()
    {
        // The bubble is created once as a UI popup and kept hidden until ShowSpeechBubble names a
        // text key.
        m_speechBubble = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UISpeechBubble>("UISpeechBubble");
        m_speechBubble.gameObject.SetActive(false);
	}
	#endregion

	#region Base
	void Awake()
	{
		isLoadingRooms = false;
		SingletonBehaviour<GameController>.Instance().onRoomLoadStart += OnRoomLoadStart;
		SingletonBehaviour<GameController>.Instance().onRoomLoadOver += OnRoomLoadOver;

		// No character is selected yet and the cooldown flag is false, so this call only resets
		// the info panel's cooldown display and refreshes the stage. The speech bubble is still
		// null because it is created in OnEnable.
		OnCoolDownEnd();

		m_charsScroll.m_mainRoom = this;
		m_charsScroll.onBeginDrag = OnBeginDragCharsScroll;
		m_charsScroll.onEndDrag = OnEndDragCharsScroll;
		m_charsScroll.onScrollingStart = OnCharScrollingStart;
		m_charsScroll.onScrollingStop = OnCharScrollingStop;
		m_charsScroll.onShowCharInfo = OnSelectCharacter;
		isOnScrollDraging = false;

		if ( m_charInfoPanel != null )
		{
			m_charInfoPanel.onWakeupClicked = OnWakeupClick;
		}

		RoomAction[] actions = GetComponentsInChildren<RoomAction>();
		foreach (RoomAction action in actions)
		{
			// Every child action runs through RoomActionRunner. The one named LoadCharacter is
			// kept because OnSelectCharacter calls Reset on it, so such a child must exist before
			// any character is selected.
			action.SetActionRunner(RoomActionRunner);

			if (action.ActionName == ROOM_ACTION_NAME_LOAD_CHARACTER)
			{
				m_loadCharacterRoomAction = action;
			}
		}

		PauseMusic();

		InitRoomGallery();

		MissionManager.Instance.onCooldonwRefresh += OnMissionCooldownRefresh;

		if(m_vignette != null)
		{
			m_vignette.SetActive (true);
			// The vignette starts fully transparent and fades toward 0. Update therefore stops the
			// fade after its first pass.
			m_isFadingVignette = true;
			m_targetVignetteAlpha = 0;
			SpriteRenderer[] vignetteComponents = m_vignette.GetComponentsInChildren<SpriteRenderer> ();
			if (vignetteComponents != null)
			{
				Color col = Color.white;
				col.a = 0;
				for(int i = 0; i < vignetteComponents.Length; i++)
					vignetteComponents [i].color = col;
			}
		}
   }

    void OnEnable()
    {
        if (m_speechBubble == null)
			InitSpeechBubble();

		// A disabled room cannot still be running. The resting state is copied from the selected
		// character so that its cooldown end still plays the wake-up effects.
		m_characterIsRuning = false;
		if(m_characterInfo != null)
			m_characterIsCooldown = m_characterInfo.m_isColdDown;
    }

    void OnDestroy()
	{
		if(m_characterInfo != null)
		{
			m_characterInfo.OnCoolDownUpdate -= OnCoolDownUpdate;
			m_characterInfo.OnCoolDownEnd -= OnCoolDownEnd;
		}
		m_charsScroll.onShowCharInfo = null;
	}

	public void OnBackToRoom()
	{
		m_characterIsRuning = false;
		
        // Returning from a run puts back the stage tube and the broken glass, then behaves as if
        // scrolling had just stopped, which shows the play button again.
        m_charsScroll.m_charStage.RefreshStageTube();
		
		m_glassBroken.Reset();
		
		OnCharScrollingStop();
	}
	#endregion

	#region Actions

	private void RoomActionRunner(RoomAction roomAction)
	{
		if (roomAction.ActionName.Equals(ROOM_ACTION_NAME_LOAD_CHARACTER))
		{
		}
	}

	public void StartGame()
	{
		// Nothing happens while the scroll is still moving, so the selected character is settled
		// before a run can start.
		if (!m_charsScroll.IsStable)
			return;

		m_isZooming = true;
		m_targetZoomValue = DEFAULT_ZOOM_VALUE;

		m_isFadingVignette = true;
		m_targetVignetteAlpha = 0;

		UIInfo a = SingletonBehaviour<UIManager>.Instance().InfoUI();
		if (a)
		{
			a.RefreshInfoButton(false);
		}
		GameCamera.Instance.IsShowBG = true;

		CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
		// The scroll is locked even when no run starts below, for example while the selected
		// character is resting.
		m_charsScroll.IsLockScroll = true;
		if(character)
		{
			character.gameObject.SetActive(true);
			// A run starts only for a selected character that is not resting, when a tail room is
			// loaded and no run is already going. This also guards against starting twice from
			// repeated taps. The skin refresh reads m_characterInfo, so it comes after this check.
			if (m_characterInfo != null && !m_characterInfo.IsColdDown() && SingletonBehaviour<RoomLoader>.Instance().GetTailRoom() != null && !m_characterIsRuning)
			{
				character.RefreshSkin(m_characterInfo.SelectedSkinIndex);
				GameController.LeaveBatterySaving();
				m_floor.SetActive(true);
				m_characterIsRuning = true;
				SingletonBehaviour<GameController>.Instance().SetGameState(GameController.eGameState.PLAYING);

				character.StartRun();

				// The index is stored only after the run has started, so a run that is refused
				// does not change the remembered selection.
				CharacterManager.LastSelectedCharIndex = m_characterInfo.m_index;

				m_charsScroll.ScrollMoveOut();

				StatisticsAnalytics.CustomEvent(("StartGame_" + m_characterInfo.m_index + "_" + m_characterInfo.GetCharEnName(true)));
				MissionManager.OnEvent(MissionEvent.RunStart, m_characterInfo.m_index);

				ClearMissionNews();
			}
		}

		ScientistPlay(KEY_DOCTOR_ANIM_MAD, true);
		// Invoke calls the method by its name as a string, so renaming ResetScientistAnim would
		// silently stop the mad animation from ending after 2.5 seconds.
		Invoke("ResetScientistAnim", 2.5f);

		if (IsShowingMissionInfo())
		{
			OnSwitchToCharInfo();
		}
		
		m_logoScreen.RefreshData();
	}

	private void ResetScientistAnim()
	{
		ScientistPlay(KEY_DOCTOR_ANIM_IDLE, true);
	}

	private void ShowWakeupPop()
	{
		UIScientistBottomMessage popup = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UIScientistBottomMessage>("UIScientistBottomMessageBlackBG");
		if (popup != null)
		{
			popup.SetMessageKey("TXT_TUTORIAL_TEACH_MISSION_INFO");
			// The popup destroys itself on click, then marks the mission-info tutorial step as
			// done and resets all missions.
			popup.OnClick = delegate()
			{
				if (popup)
				{
					SingletonBehaviour<UIManager>.Instance().DestroyUI(popup.gameObject, true);
					popup = null;
				}

				TutorialManager.SetTutorial(TutorialManager.eEventSequence.TEACH_MISSION_INFO, true);
				MissionManager.ResetAll();
			};
		}
	}

	public Vector3 GetCharacterSpawnPosition()
	{
		// Both getters read the world positions of scene transforms assigned in the inspector.
		// They throw if those transforms are not set.
		return m_posCharacterSpawn.position;
	}
	public Vector3 GeSuckPoint()
	{
		return m_SuckPoint.position;
	}
	#endregion

	#region Callbacks

	private void OnSelectCharacter(CharacterManager.CharacterInfo info)
	{
		// A null selection is ignored and the previous character stays selected.
		if(info == null)
			return;			

		m_characterIsRuning = false;
		m_loadCharacterRoomAction.Reset();
		if(m_characterInfo != null)
		{
			// Handlers are detached from the previously selected character so its cooldown events
			// no longer reach this room.
			m_characterInfo.OnCoolDownUpdate -= OnCoolDownUpdate;
			m_characterInfo.OnCoolDownEnd -= OnCoolDownEnd;
		}
		m_characterInfo = info;

		CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
		if( character != null)
		{
			character.RefreshSkin(info.SelectedSkinIndex);
		}

		if(m_mainCapsule != null)
		{
			// A resting character's capsule shows the cooldown, and its update and end events are
			// followed. Otherwise the events are detached and the capsule is cleared.
			if (m_characterInfo.m_isColdDown)
			{
				m_mainCapsule.Cooldown();
				// The handlers are subscribed only while the character is resting.
				m_characterInfo.OnCoolDownUpdate += OnCoolDownUpdate;
				m_characterInfo.OnCoolDownEnd += OnCoolDownEnd;
			}
			else
			{
				m_characterInfo.OnCoolDownUpdate -= OnCoolDownUpdate;
				m_characterInfo.OnCoolDownEnd -= OnCoolDownEnd;
				m_mainCapsule.ClearCooldown();
			}
		}
		// The speech bubble is only needed for a resting character, so it is hidden when the new
		// choice is awake.
		if(!m_characterInfo.m_isColdDown && m_speechBubble != null && m_speechBubble.gameObject.activeInHierarchy)
		{
			m_speechBubble.gameObject.SetActive (false);
		}
	}

	public void RefreshCapsuleUIInfo()
	{
		Transform capsule = transform.FindChild("Capsule");
		if (capsule == null)
			return;

		int rareLv = 0;

		if(m_characterInfo != null)
		{
			// Every dot up to the number of skins is hidden first, then dots up to the rarity
			// level are shown. For example, 3 skins and rarity 2 hide Dot1 to Dot3 and then show
			// Dot1 and Dot2. A resting character shows no dots.
			for (int i = 0; i < m_characterInfo.SkinUnlocks.Length; i++)
            {
				Transform level = capsule.FindChild("Level/Dot" + (i + 1));
				if (level != null)
					level.gameObject.SetActive(false);
			}

			rareLv = m_characterInfo.RarityLevel_;
		}

		// With no selected character, rareLv stays 0, so this loop never reads m_characterInfo.
		for (int i = 0; i < rareLv; i++)  
		{
			Transform level = capsule.FindChild("Level/Dot" + (i+1));
			if (level != null)
			{
				if (m_characterInfo.IsColdDown())
					continue;
				
				level.gameObject.SetActive(true);
			}
		}

        charStage.RefreshCharInfo();
    }

	private void OnBeginDragCharsScroll()
	{
		isOnScrollDraging = true;
	}

	private void OnEndDragCharsScroll()
	{
		isOnScrollDraging = false;
	}

	private void OnCharScrollingStart()
	{
	}

	private void OnCharScrollingStop()
	{
		SetPlayButton(true);
	}

	private void SetPlayButton(bool flag)
	{
		if (m_uiMian != null)
			m_uiMian.ShowPlayButton(flag);
	}

	private void OnCoolDownUpdate(float remainingTime)
	{
		// The check uses the character shown by the info panel's stage, not m_characterInfo.
		if (m_charInfoPanel.Stage.CurrentCharacterInfo.IsColdDown())
			m_characterIsCooldown = true;
	}

	private void OnCoolDownEnd()
	{
		// The capsule is only updated when the selected character is no longer resting.
		if(m_characterInfo != null && !m_characterInfo.m_isColdDown)
		{
			if( m_mainCapsule != null )
			{
				if (m_characterInfo.m_isColdDown)
					m_mainCapsule.Cooldown();
				else
					m_mainCapsule.ClearCooldown();
			}
		}
		// The wake-up sequence runs only when resting was recorded by OnEnable or
		// OnCoolDownUpdate. The flag is cleared at once so the sequence plays a single time.
		if (m_characterIsCooldown)
		{
			m_characterIsCooldown = false;
			GameController gameController = SingletonBehaviour<GameController>.Instance();
			if (gameController)
			{
				CharacterBase character = gameController.GetCharacter();
				if (character)
				{
					character.SetAnimation("death", true);
					// The death clip loops until the queued idle takes over after a delay of 0.1.
					character.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT, "idle", true, 0.1f);
				}
			}
			if (m_mainCapsule != null)
			{
				GameObject subIns = Instantiate(m_vfxWakeup, m_mainCapsule.transform.position, Quaternion.identity) as GameObject;
			}
			SingletonBehaviour<AudioManager>.Instance().Play(m_soundWakeup, transform);
		}

		if (m_speechBubble)
		{
			m_speechBubble.gameObject.SetActive(false);
		}

		if (m_charInfoPanel != null)
		{
			m_charInfoPanel.IsShowCooldown = false;
		}
		charStage.RefreshCharInfo();
	}

    private void OnWakeupClick(bool free)
    {
        if(free)
            WakeupCharacterFree();
        else
            WakeupCharacterAds();

        charStage.RefreshCharInfo();
	}
	#endregion
	
	#region Wake up
	public void Revive(bool free)
	{
		if (free)
		{
			// Only a free revive is counted in the user's free-revive total. A revive paid for by
			// an ad is not.
			UserData user = Singleton<UserData>.Instance ();
			if (user != null)
				user.FreeReviveUsed++;
		}

		// OnCoolDownEnd runs while the character is still marked as resting, so its capsule branch
		// is skipped and only the wake-up effects and UI reset apply. The cooldown itself is
		// cleared afterward.
		OnCoolDownEnd();
		if (m_characterInfo != null)
			m_characterInfo.ClearColdDown();
		
		if (m_charInfoPanel != null)
		{
			m_charInfoPanel.IsShowCooldown = false;
			m_charInfoPanel.RefreshView();
		}
		
		charStage.RefreshCharInfo();
		
		Debug.Log("Wake up");
		// The character is expected to exist here, because its animation is set without a null
		// check.
		SingletonBehaviour<GameController>.Instance().GetCharacter().SetAnimation("swim", true);
	}

	public void WakeupCharacterFree()
	{
		Revive(true);
	}
	
	public void WakeupCharacterAds()
	{
		// When no video ad is available, nothing happens and the character keeps resting.
		if (Singleton<ADManager>.Instance ().HasVideoAd())
		{
			StatisticsAnalytics.CustomEvent("SpeedupCharacter_WatchAD");
			Singleton<ADManager>.Instance().ShowVideoAd(this, WatchCallback);
		}
	}
	
	private void WatchCallback(string callbackparams)
	{
		// Listener and music volume are set back to 0 or 1 from the mute setting when the ad
		// returns, whether or not the ad was finished.
		AudioListener.volume = (Global.IsMuteMusic ? 0 : 1);
		Singleton<GameManager>.Instance().GetGlobal().GetComponent<AudioSource>().volume = (Global.IsMuteMusic ? 0 : 1);
		
		string iapSKU = string.Empty;
		// The revive runs only when the ad is reported as watched to the end. Otherwise the
		// returned SKU string is logged with the error.
		if (ADManager.IsShowAdVideoFinished(callbackparams, out iapSKU))
		{
			StatisticsAnalytics.CustomEvent("SpeedupCharacter_WatchAD_Successful");
			Debug.Log("MainRoom, show video is success!");
			
			Revive(false);
		}
		else
		{
			Debug.LogError("MainRoom, show video is fail: " + iapSKU);
		}
	}
	#endregion

    #region Room Loading Check

    /// <summary>
    /// Set while the room loader is loading rooms, from its start and finish events.
    /// </summary>
    public bool isLoadingRooms;

	private void OnRoomLoadStart()
	{
		isLoadingRooms = true;
        
	}

    public System.Action onRoomLoadOver;
	private void OnRoomLoadOver()
	{
		isLoadingRooms = false;
		GameCamera.Instance.IsShowBG = false;
        if (isGoingToRoomGallery)
        {
			float delayTime = 0.2f;
            // Cancelling first means back-to-back load finishes open the gallery once, 0.2 seconds
            // after the last finish.
            CancelInvoke("ShowGachaedRoom");
            Invoke("ShowGachaedRoom", delayTime);
        }

        InitMissionInfo();

		if (onRoomLoadOver != null)
			onRoomLoadOver();
    }
    
    public void InitMissionInfo()
    {
        // With missions enabled, the view follows mission news. With missions disabled, the
        // character view is forced, the switch button is turned off and any stored mission data is
        // cleaned.
        if (MissionManager.IsEnabled)
        {
			m_charInfoPanel.IsSwitchButtonEnable = true;

            CheckMissionInfo();
        }
        else
        {
            OnSwitchToCharInfo();
            m_charInfoPanel.IsSwitchButtonEnable = false;
            if (!string.IsNullOrEmpty(MissionManager.MissionDataString))
            {
                MissionManager.CleanMissionData();
            }
        }
    }

    private void CheckMissionInfo()
    {
        // Missions are activated before the news check, so HasNews sees the current set.
        MissionManager.Instance.OnActiveMissions();
        if (MissionManager.HasNews())
        {
			OnSwitchToMissionInfo();
        }
        else
        {
			OnSwitchToCharInfo();
        }
    }

    private void ClearMissionNews()
    {
        MissionManager.ClearNews();
        HideMissionTip();
    }

    private void SetMissionTip(int num)
    {
		if(m_scientistWarnning != null)
        	m_scientistWarnning.SetActive(true);

        // With no uncompleted missions the scientist dances, using one of three dance clips.
        // Otherwise the scientist waves.
        if (MissionManager.GetUncompleteNum() == 0)
        {
            ScientistPlay(KEY_DOCTOR_ANIM_DANCE + Random.Range(1, 4), true);
        }
        else
        {
            ScientistPlay(KEY_DOCTOR_ANIM_WAVE, true);
        }
			
        m_charInfoPanel.ShowTipe(num);
    }

    private void HideMissionTip()
    {
		if(m_scientistWarnning != null)
        	m_scientistWarnning.SetActive(false);
        
		// HideMissionTip sets idle, so callers that want another animation must call ScientistPlay
		// after it.
		ScientistPlay(KEY_DOCTOR_ANIM_IDLE, true);

        m_charInfoPanel.HideTip();
    }
    #endregion

    #region Room Gallery

    private RoomGallery m_roomGallery;
    public RoomGallery RoomGallery
    {
        get{return m_roomGallery;}
    }

    private void InitRoomGallery()
    {
		if (m_roomGallery == null)
		{
			// The gallery prefab is loaded from Resources once and parented under this room. Its
			// three callbacks lead back into this class.
			GameObject gallery = Object.Instantiate(Resources.Load("Rooms/RoomGallery")) as GameObject;
			m_roomGallery = gallery.GetComponent<RoomGallery>();
			m_roomGallery.transform.parent = transform;
			m_roomGallery.onRoomEnter = OnEnterRoomGallery;
			m_roomGallery.onRoomSelected = OnRoomSelectedOver;
			m_roomGallery.onRoomExit = OnRoomExitOver;
		}
        isGoingToRoomGallery = false;
        gachaedRoomInfo = null;
    }

	public void ResetZoomValue()
	{
		m_isZooming = true;
		m_targetZoomValue = DEFAULT_ZOOM_VALUE;
	}

    public void ShowRoomGallery(int index = -1)
    {
        SingletonBehaviour<AudioManager>.Instance().Play (m_soundZoomOut, transform);
        m_roomGallery.StartEnterRoom(index);
    }

    public bool isGoingToRoomGallery;
    private void OnEnterRoomGallery()
    {
        isGoingToRoomGallery = false;
    }

    public System.Action onUIRoomSelectedHandler;
    /// <summary>
    /// Removing the handler before adding it keeps one UI handler from being subscribed twice. The
    /// handler stays attached after it fires, and both the select and exit callbacks invoke it.
    /// </summary>
    public void OnSelectedCurrentRoom(System.Action UIHandler)
    {
        onUIRoomSelectedHandler -= UIHandler;
        onUIRoomSelectedHandler += UIHandler;
        m_roomGallery.OnRoomSelected();
    }

    public void OnExitRoomGallery(System.Action UIHandler)
    {
        SingletonBehaviour<AudioManager>.Instance().Play (m_soundZoomIn, transform);
        onUIRoomSelectedHandler -= UIHandler;
        onUIRoomSelectedHandler += UIHandler;
        m_roomGallery.StartExitRoom();
    }

    private void OnRoomSelectedOver()
    {
        if (onUIRoomSelectedHandler != null)
            onUIRoomSelectedHandler();
    }

    private void OnRoomExitOver()
    {
        if (onUIRoomSelectedHandler != null)
            onUIRoomSelectedHandler();

		// After leaving the gallery, the mission view's zoom, camera offset and vignette are
		// applied again if the mission panel was open.
		if (IsShowingMissionInfo())
		{
			m_targetZoomValue = MISSIONS_ZOOM_VALUE;
			m_isZooming = true;
			m_uiMian.MoveCameraRight();

			m_isFadingVignette = true;
			m_targetVignetteAlpha = 1;
		}
    }

    public bool SelectRandomRoom()
    {
        return m_roomGallery.SelectRandomRoom();
    }
    public void EnterAndMoveToRoomGallery()
    {
        // The flag makes the next room-load finish open the gallery through ShowGachaedRoom. The
        // gallery's enter callback clears it again.
        isGoingToRoomGallery = true;
    }

    public RoomManager.RoomInfo gachaedRoomInfo;
    private void ShowGachaedRoom()
    {
        int index = 0;
        // Without a gacha result the gallery opens at index 0. The result is used once and then
        // cleared.
        if (gachaedRoomInfo != null)
        {
            index = m_roomGallery.GetRoomIndexById(gachaedRoomInfo.m_index);
            gachaedRoomInfo = null;
        }

        m_roomGallery.StartEnterRoom(index);
    }

	private void TestFunction()
	{
		SetRoomHard();
	}

	private void SetRoomHard()
	{
		SingletonBehaviour<RoomLoader>.Instance().m_difficultyCurveNextIndex += 7;
		SingletonBehaviour<RoomLoader>.Instance().Reload();
	}
    #endregion

	public void OnSwitchToCharInfo()
	{
			CameraMove cameraMove = Camera.main.GetComponent<CameraMove> ();
			// Switching is refused while the main camera's move is mid-transition, so this view
			// change cannot interrupt it.
			if (cameraMove != null && cameraMove.IsTransitioning ())
				return;

			if(m_charInfoPanel != null)
			{
				if (!m_charInfoPanel.gameObject.activeInHierarchy)
					m_charInfoPanel.gameObject.SetActive(true);

				m_charInfoPanel.RefreshView();

				// With missions enabled, the tip marker and count show while any mission is
				// uncompleted. Otherwise the tip is hidden.
				if (MissionManager.IsEnabled)
				{
					int num = MissionManager.GetUncompleteNum();
					if (num > 0)
						SetMissionTip(num);
					else
						HideMissionTip();
				}

				m_isZooming = true;
				m_targetZoomValue = DEFAULT_ZOOM_VALUE;

				// The camera is only moved back when it is at the main room and no run is playing.
				if (GameCamera.Instance.Mover.IsAtMainRoom() && SingletonBehaviour<GameController>.Instance().GetGameState() != GameController.eGameState.PLAYING)
				{
					m_uiMian.MoveCameraBack();
				}

				m_isFadingVignette = true;
				m_targetVignetteAlpha = 0;
			}

			if(m_missnionPanel != null)
				m_missnionPanel.gameObject.SetActive(false);
	}

	public bool IsShowingMissionInfo()
	{
		// m_missnionPanel must be assigned, because it is read here without a null check.
		return m_missnionPanel.gameObject.activeInHierarchy;
	}

	public void OnSwitchToMissionInfo()
	{
			CameraMove cameraMove = Camera.main.GetComponent<CameraMove> ();
			if (cameraMove != null && cameraMove.IsTransitioning ())
				return;

			HideMissionTip();

			if (MissionManager.GetUncompleteNum() == 0)
            {
                ScientistPlay(KEY_DOCTOR_ANIM_DANCE + Random.Range(1, 4), true);
            }
            else
            {
                ScientistPlay(KEY_DOCTOR_ANIM_POINT, true);
			}

			if(m_charInfoPanel != null)
				m_charInfoPanel.gameObject.SetActive(false);
			
			if(m_missnionPanel != null)
			{
				// An already open panel is refreshed in place. A closed panel is only activated.
				if (m_missnionPanel.gameObject.activeInHierarchy)
				{
					m_missnionPanel.RefreshView();
				}
				else
				{
					m_missnionPanel.gameObject.SetActive(true);
				}

				m_isZooming = true;
				m_targetZoomValue = MISSIONS_ZOOM_VALUE;
				m_uiMian.MoveCameraRight();

				m_isFadingVignette = true;
				m_targetVignetteAlpha = 1;
			}
	}

	public void OnMissionTipButton()
	{
		CameraMove cameraMove = Camera.main.GetComponent<CameraMove> ();
		if (cameraMove != null && cameraMove.IsTransitioning ())
			return;

		// This entry point works only while the scientist's warning marker is showing. Otherwise
		// it matches OnSwitchToMissionInfo.
		if(!m_scientistWarnning.activeSelf)
			return;
		
		HideMissionTip();
		
		if (MissionManager.GetUncompleteNum() == 0)
		{
			ScientistPlay(KEY_DOCTOR_ANIM_DANCE + Random.Range(1, 4), true);
		}
		else
		{
			ScientistPlay(KEY_DOCTOR_ANIM_POINT, true);
		}
		
		if(m_charInfoPanel != null)
			m_charInfoPanel.gameObject.SetActive(false);
		
		if(m_missnionPanel != null)
		{
			if (m_missnionPanel.gameObject.activeInHierarchy)
			{
				m_missnionPanel.RefreshView();
			}
			else
			{
				m_missnionPanel.gameObject.SetActive(true);
			}
			
			m_isZooming = true;
			m_targetZoomValue = MISSIONS_ZOOM_VALUE;
			m_uiMian.MoveCameraRight();
			
			m_isFadingVignette = true;
			m_targetVignetteAlpha = 1;
		}
	}

	private void OnMissionCooldownRefresh()
	{
		// A mission cooldown refresh opens the mission view only when missions are enabled and the
		// tutorial flag allows switching to the mission icon.
		if (MissionManager.IsEnabled && TutorialManager.IsSwitchMissionIcon)
			OnSwitchToMissionInfo();
	}

	public void OnUnlockMissionInfo()
	{
		m_charInfoPanel.IsSwitchButtonEnable = true;
	}
		
	public void Update()
	{
		if (m_isZooming)
		{
			// The step is twice the frame time, so every zoom moves 2 units per second. Going from
			// 4.8 to 4 takes 0.4 seconds at any frame rate.
			Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, m_targetZoomValue, Time.deltaTime * 2);

			// MoveTowards returns the target exactly once it is within one step, so this equality
			// test does end the zoom.
			if (Camera.main.orthographicSize == m_targetZoomValue)
			{
				m_isZooming = false;
			}
		}

		if (m_isFadingVignette)
		{
			SpriteRenderer[] vignetteComponents = m_vignette.GetComponentsInChildren<SpriteRenderer> ();
			if (vignetteComponents.Length > 0)
			{
				// Only the first renderer's alpha is read, because all of them are given the same
				// color.
				float a = vignetteComponents [0].color.a;
				// The alpha moves 0.1 per frame, not per second. A fade from 0 to 1 takes ten
				// frames, and one more frame with no change stops it.
				float targetA = Mathf.MoveTowards (a, m_targetVignetteAlpha, 0.10f);

				Color col = Color.white;
				col.a = targetA;
				for(int i = 0; i < vignetteComponents.Length; i++)
					vignetteComponents [i].color = col;

				if (targetA == a)
				{
					m_isFadingVignette = false;
				}
			}
		}
	}

	public void CheckToExitMissionView(Vector2 touchPosition)
	{
		// A touch outside the mission panel's rectangle, tested in screen space through the main
		// camera, returns to the character view.
		if( !RectTransformUtility.RectangleContainsScreenPoint(m_missnionPanel.gameObject.GetComponent<RectTransform>(), touchPosition, Camera.main) )
		{
			OnSwitchToCharInfo();
		}
	}
}
