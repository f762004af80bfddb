/*
 * Drives a room-selection screen built on a scrolling strip of room cells. Init creates two extra
 * cells, a stage copy and a main copy, under fixed nodes, hooks up the scroll view's callbacks and
 * fills the cells from RoomManager's list. StartEnterRoom switches to the room camera, picks a
 * starting room and plays the "Enter" animation. Frame events from the animations, routed through
 * OnFrameEvent, finish each step. Selecting an unlocked room or exiting plays "RoomSelected" or
 * "Exit", and the matching event raises onRoomSelected or onRoomExit before Reset returns the HUD
 * to the main state. OnEnterRoomReady saves the game camera position that select and exit later
 * restore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomGallery : MonoBehaviour {

	/// <summary>
	/// Tags matched in OnFrameEvent; both "ready" and "enter_ready" lead to OnEnterRoomReady.
	/// </summary>
	const string FRAME_EVENT_READY = "ready";
	const string FRAME_EVENT_SELECTED= "selected";
	const string FRAME_EVENT_EXIT	= "exit";
	const string FRAME_EVENT_ENTER_READY = "enter_ready";
	public RoomGallery_ScrollView m_scroll;

	public Camera roomCamera;
	public Animator anim;
	public GameObject mainRoomNode;
	public GameObject stageRoomNode;
	public FrameEventListener eventListener;
	public RawImage screenShotImage;
	public Text labDesc;
	public Text labAction;
	public Text labLevel;
	public tk2dSprite[] coinIcons;

	/// <summary>
	/// A value of -1 means no room chosen yet. lastRoomIndex is set whenever the scroll stops on an
	/// unlocked room or a room is selected, and it takes priority in StartEnterRoom.
	/// </summary>
	int			currentRoomIndex	= -1;
	int			lastRoomIndex		= -1;
	bool 		isViewReady			= false;

	RoomGallery_RoomCell	stageRoom;
	RoomGallery_RoomCell	mainRoom;
	int					roomCount;

	Vector3 gameCameraPos;

	/// <summary>
	/// True means the ScrollRect is disabled. The flag is flipped only when it differs from the
	/// request. While the tutorial's regular steps are unfinished, the tutorial overrides the
	/// requested value: scrolling is on only when IsSelectNewRoom holds.
	/// </summary>
	public bool IsLockScroll {
		get { return !m_scroll.m_scrollRect.enabled; }
		set { 
			if(value == m_scroll.m_scrollRect.enabled)
				m_scroll.m_scrollRect.enabled = !value;

			if(!TutorialManager.IsRegularStepEnd) {
				m_scroll.m_scrollRect.enabled = TutorialManager.IsSelectNewRoom;
			}
		}
	}

	UIMain m_uiMain = null;
	/// <summary>
	/// Cached lazily; it is fetched again on each access for as long as it is still null.
	/// </summary>
	public UIMain UIMain { 
		get {
			if ( m_uiMain == null )
				m_uiMain = UIManager.Instance().MainUI();
			return m_uiMain;
		}
	}

	public Action onRoomEnter = null;
	public Action onRoomSelected = null;
	public Action onRoomExit = null;

	List<RoomManager.RoomInfo> roomInfoList		=null;
	List<RoomGallery_RoomCell> unlockedRoomList	=null;
	/// <summary>
	/// Null whenever the scroll view has no selected cell.
	/// </summary>
	public RoomManager.RoomInfo CurrentRoomInfo { 
		get {
			if(m_scroll.CurrentSelected != null) {
				return m_scroll.CurrentSelected.RoomInfo;
			} else {
				return null;
			}
		}
	}

	bool m_isUseRoomCamera = false;
	public bool IsUseRoomCamera {
		get { return m_isUseRoomCamera; }
		set {
			 m_isUseRoomCamera = value;
			roomCamera.gameObject.SetActive( m_isUseRoomCamera );
		}
	}

	void Start () {
		Init();
	}

	/// <summary>
	/// m_scroll.Init must run before UpdateData, because UpdateData builds the scroll cells using
	/// the grid width and extendCellNum that Init sets.
	/// </summary>
	public void Init () {
		IsUseRoomCamera 	= false;
		isViewReady			= false;
		currentRoomIndex 	= -1;
		eventListener.onFrameEvent	= OnFrameEvent;
		stageRoom = m_scroll.CereatCell();
		// When a RoomInfo is set, index 10 adds 20 (10*2) to each track sprite's base sorting
		// order.
		stageRoom.index = 10;
		stageRoom.transform.SetParent(stageRoomNode.transform);
		stageRoom.transform.localPosition = Vector3.zero;
		stageRoom.name = "StageRoom";
		// LayerOrder 50 puts the root at 50 and the room image at 46. The main cell's 40 gives 40
		// and 36, so the stage copy draws above it.
		stageRoom.LayerOrder = 50;

		mainRoom = m_scroll.CereatCell();
		mainRoom.transform.SetParent(mainRoomNode.transform);
		mainRoom.transform.localPosition = Vector3.zero;
		mainRoom.name = "MainRoom";
		mainRoom.LayerOrder = 40;
		mainRoom.m_nameLab.gameObject.SetActive( false );

		m_scroll.Init();
		m_scroll.onRoomUpdate = OnRoomUpdate;
		m_scroll.onScrollMoveStart	= OnScrollMoveStart;
		m_scroll.onScrollMoveStop	= OnScrollMoveStop;
		UpdateData();
	}

	/// <summary>
	/// Overwrites currentRoomIndex with the controller's GachaRoomIndex, then logs each room's
	/// unlocked state.
	/// </summary>
	void DataCheck() {
		currentRoomIndex = GameController.Instance().GachaRoomIndex;
		List<RoomManager.RoomInfo> list = RoomManager.Instance().GetRoomList();
		Debug.Log("--------------- Room Init info -------------------------");
		Debug.Log("currentRoomIndex: " +  currentRoomIndex);
		Debug.Log("cellNum: " + list.Count);
		RoomManager.RoomInfo info=null;
		for(int i=0,c = list.Count; i<c; ++i) {
			info = list[i];
			Debug.Log("Name ["+info.m_name+"] is Unlocked: "+info.m_isUnlocked);
		}
	}

	/// <summary>
	/// The room list reference is fetched only on the first call. Later calls reuse it but still
	/// rebind every cell and rebuild unlockedRoomList. Returns false, leaving everything unchanged,
	/// when RoomManager is absent.
	/// </summary>
	bool UpdateData() {
		if(RoomManager.Instance() == null)
			return false;

		if(roomInfoList==null)
			roomInfoList = RoomManager.Instance().GetRoomList();

		if(m_scroll!=null)
			unlockedRoomList = m_scroll.UpdateData(roomInfoList);

		return true;
	}

	void OnFrameEvent(string tag) {
		switch ( tag ) {
			case FRAME_EVENT_ENTER_READY:
				OnEnterRoomReady();
				break;
			case FRAME_EVENT_READY:
				OnEnterRoomReady();
				break;
			case FRAME_EVENT_SELECTED:
				OnRoomSelectedOver();
				break;
			case FRAME_EVENT_EXIT:
				OnRoomExitOver();
				break;
		}
	}

	/// <summary>
	/// Index choice, for 5 rooms: index 3 gives 3, and index 7 keeps the current value. With no
	/// index, lastRoomIndex wins if it is set. Otherwise, if no room was ever chosen, the first
	/// unlocked cell's index is used, or 0. The GotoRoom call with time 0 snaps there instantly.
	/// </summary>
	public void StartEnterRoom(int index=-1) {
		UpdateData();
		SetScreenShot();
		IsUseRoomCamera = true;

		isViewReady = false;
		GameCamera.Instance.IsShowBG = false;
		GameCamera.Instance.Mover.MoveToRoomGallery();
		stageRoomNode.SetActive(false);

		if ( UIMain != null ) {
			UIMain.HUDMainEnabled = false;
			UIMain.HUDRoomGalleryEnabled = false;
		}

		if(index>=0) {
			if(index < roomInfoList.Count)
				currentRoomIndex = index;
		} else {
			if( lastRoomIndex >= 0 ) {
				currentRoomIndex = lastRoomIndex;
			} else if ( currentRoomIndex < 0 ) {
				currentRoomIndex	= 0;
				if(unlockedRoomList.Count > 0)
					currentRoomIndex = unlockedRoomList[0].index;
			}
		}

		// Clearing IsSelected shows the previously selected cell's root again, since a selected
		// cell hides it.
		if(m_scroll.CurrentSelected != null) {
			m_scroll.CurrentSelected.IsSelected = false;
		} 
		m_scroll.enabled = true;
		m_scroll.GotoRoom(currentRoomIndex, 0f);

		anim.enabled = true;
		anim.Play("Enter");
	}

	/// <summary>
	/// isViewReady is set first so that OnScrollMoveStop will enable the gallery HUD. The game
	/// camera's position is saved here, before it moves to the room camera's position, so that
	/// select and exit can restore it.
	/// </summary>
	void OnEnterRoomReady() {
		isViewReady = true;
		gameCameraPos = GameCamera.Instance.transform.position;
		GameCamera.Instance.transform.position = roomCamera.transform.position;

		if(m_scroll.CurrentSelected == null) {
			Debug.LogError(">>>>>>>>>>>>>> Room Gallery CurrentSelected is Null ");
		} else {
			OnScrollMoveStop();
		}
		
		OnRoomUpdate();

		if(onRoomEnter!=null)	onRoomEnter();
	}

	/// <summary>
	/// Acts only when a cell is selected: it unmarks that cell and hides the stage node.
	/// </summary>
	void OnPunchEnterRoomReady() {

		if(m_scroll.CurrentSelected != null) {
			m_scroll.CurrentSelected.IsSelected = false;
			stageRoomNode.SetActive(false);
		}
	}

	/// <summary>
	/// Only unlocked cells are accepted. The stage copy receives the same RoomInfo while the
	/// original cell hides its root through IsSelected, so the room appears to move onto the stage.
	/// </summary>
	public void OnRoomSelected () {
		RoomGallery_RoomCell cell = m_scroll.CurrentSelected;

		if(cell!=null && cell.IsUnlocked) {
			currentRoomIndex 	= cell.index;
			lastRoomIndex		= cell.index;
			string roomName  	= cell.RoomInfo.m_prefabName;
			GameController.Instance().ReloadNextRoomInMainRoom( roomName );
			
			stageRoomNode.SetActive(true);
			stageRoom.RoomInfo	= cell.RoomInfo;
			cell.IsSelected		= true;

			StartSelectAnim();
			AudioManager.Instance().Play(m_scroll.m_HitRoom,transform);
		}
	}

	/// <summary>
	/// Restores the game camera position saved in OnEnterRoomReady.
	/// </summary>
	public void StartSelectAnim () {
		anim.enabled = true;
		anim.Play("RoomSelected");

		GameCamera.Instance.transform.position = gameCameraPos;
		if ( UIMain != null ) {
			UIMain.HUDRoomGalleryEnabled = false;
		}
	}

	public void StartExitRoom () {
		isViewReady = false;
		anim.enabled = true;
		anim.Play("Exit");
		GameCamera.Instance.transform.position = gameCameraPos;
		if ( UIMain != null ) {
			UIMain.HUDRoomGalleryEnabled = false;
		}

	}

	/// <summary>
	/// The listener runs before Reset, so it still sees the gallery state as it was before the
	/// reset.
	/// </summary>
	void OnRoomSelectedOver() {
		if(onRoomSelected!=null)
			onRoomSelected();
		Reset();
	}

	void OnRoomExitOver() {
		if(onRoomExit!=null)
			onRoomExit();
		Reset();
	}
	
	void OnScrollMoveStart() {
		UIMain.HUDRoomGalleryEnabled = false;
	}

	/// <summary>
	/// During the tutorial, before a new room is selected, the HUD stays off. Otherwise it turns on
	/// only once the enter animation is ready. The select button is interactable only on unlocked
	/// rooms, and only those update lastRoomIndex.
	/// </summary>
	void OnScrollMoveStop() {
		if(TutorialManager.IsTeachRoomGallery && !TutorialManager.IsSelectNewRoom) {
			UIMain.HUDRoomGalleryEnabled = false;
		} else if(isViewReady) {
			UIMain.HUDRoomGalleryEnabled = true;
		}

		if(CurrentRoomInfo!=null) {
			if(!CurrentRoomInfo.m_isUnlocked) {
				SetSelectButton(false);
			} else {
				SetSelectButton(true);
				lastRoomIndex = m_scroll.CurrentSelected.index;
			}
		}
	}

	public void SetSelectButton(bool enable) {
		GameObject obj = UIMain.m_selectRoomButton;
		Button		btn = obj.GetComponent<Button>();
		if(btn!=null) {
			btn.interactable = enable;		
		}
	}

	/// <summary>
	/// Travel time is 0.3 s per cell, capped at 1.5 s. For example, moving from index 2 to index 9
	/// gives 7*0.3=2.1, clamped to 1.5. Sound plays only for moves longer than one cell. Assigning
	/// CurrentSelected fires onRoomUpdate. Returns false when no room is unlocked.
	/// </summary>
	public bool SelectRandomRoom() {
		if(unlockedRoomList.Count>0) {
			RoomGallery_RoomCell nextCell = unlockedRoomList[ UnityEngine.Random.Range(0,unlockedRoomList.Count) ];
			float time = Mathf.Abs(m_scroll.CurrentSelected.index - nextCell.index) * RoomGallery_ScrollView.CELL_MOVE_INTERVAL;
			time = Mathf.Clamp( time, 0f, 1.5f );
			m_scroll.CurrentSelected = nextCell;
			m_scroll.GotoRoom(nextCell.index, time);
			if ( time > RoomGallery_ScrollView.CELL_MOVE_INTERVAL ) {
				m_scroll.PlaySFXMoveStart();
				m_scroll.StopSFX( time );
			}
			return true;
		} 
		return false;
	}

	void OnSelectedRandomRoom () {
		SingletonBehaviour<UIManager>.Instance().MainUI().ClickBtnSelectRoom();
	}


	/// <summary>
	/// Returns the list position of the first room whose prefab name matches, or -1 if none does.
	/// </summary>
	public int GetRoomIndexByName(string name) {
		int idx = -1;
		for(int i=0,c = roomInfoList.Count; i<c; ++i) {
			RoomManager.RoomInfo info = roomInfoList[i];
			if(info.m_prefabName == name) {
				return i;
			}
		}
		return idx;
	}

	/// <summary>
	/// Matches on m_index but returns the list position, not the id. Returns -1 if nothing matches.
	/// </summary>
	public int GetRoomIndexById(int id) {
		int idx = -1;
		for(int i=0,c = roomInfoList.Count; i<c; ++i) {
			RoomManager.RoomInfo info = roomInfoList[i];
			if(info.m_index == id) {
				return i;
			}
		}
		return idx;
	}

	/// <summary>
	/// Turning off IsAutoCenter and IsMoveToCell stops any pending centering coroutine and tween
	/// before the scroll view is disabled. The content is also nudged 0.01 left.
	/// </summary>
	void Reset() {
		anim.Play("Idle");
		anim.enabled = false;
		stageRoomNode.SetActive(false);
		IsUseRoomCamera	=false;
		if(m_scroll.CurrentSelected != null) {
			m_scroll.CurrentSelected.IsSelected = false;
		} 
		Vector3 pos = m_scroll.m_contentNode.localPosition;
		pos.x -= 0.01f;
		m_scroll.m_contentNode.localPosition = pos;
		m_scroll.IsAutoCenter = false;
		m_scroll.IsMoveToCell = false;
		m_scroll.enabled = false;
		if ( UIMain != null ) {
			UIMain.HUDRoomGalleryEnabled = false;
			UIMain.HUDMainEnabled = true;
		}
	}
	
	/// <summary>
	/// Debounced: each update within 0.15 s restarts the timer, so only the last one refreshes the
	/// labels. Placeholder cells are ignored.
	/// </summary>
	public void OnRoomUpdate () {
		RoomGallery_RoomCell cell = m_scroll.CurrentSelected;
		if(cell!=null && !cell.IsPlaceHolder) {
			float delay = 0.15f;
			CancelInvoke("RefreshRoomInfo");
			Invoke("RefreshRoomInfo",delay);
		}
	}

	/// <summary>
	/// The text comes from the cell's getters. A locked cell shows the locked description, "???" as
	/// the action and level 0, all in grey.
	/// </summary>
	void RefreshRoomInfo () {
		labDesc.text	= m_scroll.CurrentSelected.RoomStory;
		RoomGallery_RoomCell cell = m_scroll.CurrentSelected;
		if(cell!=null) {
			if(cell.IsUnlocked) {
				labDesc.color = Color.white;
				labAction.color = Color.yellow;
				labLevel.color = Color.yellow;
			} else {
				labDesc.color = Color.grey;
				labAction.color = Color.grey;
				labLevel.color = Color.grey;
			}
		}

		labAction.text	= m_scroll.CurrentSelected.RoomAction;
		labLevel.text	= m_scroll.CurrentSelected.RoomLevelText;

		SetCoinLevel( cell.RoomLevel );
	}

	/// <summary>
	/// The first `level` icons are lit. For example, level 3 with 5 icons lights icons 0–2 and dims
	/// 3–4. A level of 0 or less dims them all. Build is called after each color change.
	/// </summary>
	void SetCoinLevel( int level=-1 ) {
		int i=0;
		int c = coinIcons.Length;
		Color cActive = new Color(1f,1f,1f);
		Color cNormal = new Color(0.2f,0.2f,0.2f);
		for(; i < c; ++i) {
			tk2dSprite coin = coinIcons[i];
			if( i < level ) {
				coin.color = cActive;
			} else {
				coin.color = cNormal;
			}
			coin.Build();
		}
	}

	/// <summary>
	/// Keeps the previous texture when no screenshot is available.
	/// </summary>
	void SetScreenShot () {
		Texture screenShot = GameCamera.Instance.GetScreenShot();
		if ( screenShot != null ) {
			screenShotImage.texture = screenShot;
		}
	}
}
