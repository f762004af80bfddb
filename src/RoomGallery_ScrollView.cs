/*
 * Runs a horizontal carousel of room cells on a ScrollRect. InitCells creates one cell per room
 * plus a placeholder at each end, and UpdateData binds RoomInfo objects to the real cells. Trigger
 * contacts set CurrentSelected, which raises onRoomUpdate. After a drag ends, OnReleaseCheck waits
 * for scrolling to slow, then GotoRoom centers the selected cell either instantly or with an
 * iTween move. One frame after the move finishes, the stop sound plays and onScrollMoveStop fires.
 * Sounds use an AudioSource that is added lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomGallery_ScrollView : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
	
	/// <summary>
	/// Seconds of travel per cell of distance.
	/// </summary>
	public const float CELL_MOVE_INTERVAL = 0.3f;

	public Transform			m_contentNode;
	public GridLayoutGroup		m_grid;
	public ScrollRect			m_scrollRect;
	public GameObject			m_roomCellSrc;
	public AudioClip			m_StartMoving;
	public AudioClip			m_Moving;
	public AudioClip			m_StopMoving;
	public AudioClip			m_HitRoom;
	
	List<RoomManager.RoomInfo> m_roomInfoList;
	public int cellNum = 0;
	private int extendCellNum;
	private float cellWidth;
	private float cellSpacing;
	private float viewWidth;
	private float moveLength;
	private float lastScrollValue;

	List<RoomGallery_RoomCell> cellList;

	RoomGallery_RoomCell currentSelectedCelll;
	public RoomGallery_RoomCell CurrentSelected {
		get { return currentSelectedCelll; }
		// A null value fails once the old lock-on is cleared. Setting the same cell keeps its
		// lock-on and does not fire onRoomUpdate.
		set {
			if(value != currentSelectedCelll) {
				if(currentSelectedCelll!=null)
					currentSelectedCelll.IsLockon = false;
				currentSelectedCelll = value;
				currentSelectedCelll.IsLockon = true;

				if(onRoomUpdate!=null) onRoomUpdate();
			}
		}
	}

	bool isMoveToCell;
	/// <summary>
	/// Setting this while a move is running stops the tween and restores inertia, whatever the new
	/// value is.
	/// </summary>
	public bool IsMoveToCell {
		get { return isMoveToCell; }
		set {
			if(isMoveToCell) {
				iTween.Stop(m_contentNode.gameObject);
				m_scrollRect.inertia = true;
			}
			isMoveToCell = value;
		}
	}
	bool isAutoCenter;
	public bool isOnDrag	= false;
	/// <summary>
	/// Setting this while centering is active stops the OnReleaseCheck coroutine. That works
	/// because the coroutine is started by name.
	/// </summary>
	public bool IsAutoCenter {
		get { return isAutoCenter; }
		set {
			if(isAutoCenter) {
				StopCoroutine("OnReleaseCheck");
			}
			isAutoCenter = value;
		}
	}

	public Action onRoomUpdate 		= null;
	public Action onScrollMoveStart	= null;
	public Action onScrollMoveStop	= null;

	AudioSource m_audioSource=null;
	/// <summary>
	/// The AudioSource is added to this object on first access, with playOnAwake turned off.
	/// </summary>
	public AudioSource AudioSource {
		get {
			if(m_audioSource==null) {
				m_audioSource = gameObject.AddComponent<AudioSource>();
				m_audioSource.playOnAwake = false;
			}
			return m_audioSource;
		}
	}

	/// <summary>
	/// Elasticity depends on screen width: 2000 px gives 1, 1024 gives 0.5 and 720 gives 0.2.
	/// </summary>
	public void Init() {
		lastScrollValue	= -1f;
		extendCellNum	= 1;
		IsMoveToCell = false;
		isOnDrag = false;
		cellWidth		= m_grid.cellSize.x;
		cellSpacing		= m_grid.spacing.x;

		if(Screen.width > 1900) {
			m_scrollRect.elasticity = 1f;
		} else if(Screen.width > 800) {
			m_scrollRect.elasticity = 0.5f;
		} else {
			m_scrollRect.elasticity = 0.2f;
		}
	}
		
	/// <summary>
	/// For example, with cellNum 5 there are 7 cells with indices -1 to 5. Indices -1 and 5 are
	/// placeholders and are left out of cellList, so cellList[i].index equals i.
	/// </summary>
	private void InitCells () {
		cellList = new List<RoomGallery_RoomCell>();
		int total = cellNum + extendCellNum*2;
		int i = 0;
		int index = 0;
		for(;i<total; ++i) {
			index = -extendCellNum + i;
			RoomGallery_RoomCell cell = CereatCell();
			cell.transform.SetParent(m_contentNode);
			cell.transform.localPosition = Vector3.zero;
			cell.index = index;
			cell.name = "Cell_["+index+"]";
			cell.cellWidth=cellWidth;
			cell.cellSpacing=cellSpacing;
			cell.onClickRoom = OnClickRoom;
			cell.Init();
			if( index < 0 || index >= cellNum ) {
				cell.IsPlaceHolder = true;
			} else {
				cellList.Add( cell );
			}
		}

		Vector3 pos = m_contentNode.transform.localPosition;
		pos.x = 0f;
		m_contentNode.transform.localPosition = pos;
	}

	/// <summary>
	/// Returns null if instantiation yields nothing. The caller handles parenting and setup.
	/// </summary>
	public RoomGallery_RoomCell CereatCell() {
		GameObject obj = Instantiate( m_roomCellSrc ) as GameObject;
		if(obj!=null) {
			return  obj.GetComponent<RoomGallery_RoomCell>();
		} else {
			return null;
		}
	}

	/// <summary>
	/// Cancels any tween and auto-centering so they don't fight the finger.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData) {
		IsMoveToCell	= false;
		IsAutoCenter	= false;
		isOnDrag		= true;
		PlaySFXMoveStart();
		if(onScrollMoveStart!=null)	onScrollMoveStart();
	}

	public void OnDrag (PointerEventData eventData) {
	}

	/// <summary>
	/// Started by name so that IsAutoCenter can stop it.
	/// </summary>
	public void OnEndDrag (PointerEventData eventData) {
		isOnDrag = false;
		StartCoroutine("OnReleaseCheck");
	}

	public void OnValueChange(Vector2 value) {
	}

	/// <summary>
	/// The snap threshold scales with the total cell count. For example, 7 cells give 1/7*0.005 ≈
	/// 0.00071. Because lastScrollValue starts at -1, the first frame ever can't snap. Snap time is
	/// delta*1000, so a delta of 0.0005 gives 0.5 s, and a delta of 0 snaps instantly. The loop
	/// keeps going while nothing is selected.
	/// </summary>
	private IEnumerator OnReleaseCheck() {
		IsAutoCenter						= true;
		float sw		= 0.005f;
		
		float minD	= 1f/(cellNum+extendCellNum*2)*sw;
		float time	= 0f;
		
		while(IsAutoCenter) {
			float xValue = m_scrollRect.normalizedPosition.x;
			float delta = Mathf.Abs(xValue-lastScrollValue);
			lastScrollValue = xValue;
			if(delta <= minD) {
				if(CurrentSelected!=null) {
					time = delta*1000f;
					GotoRoom(CurrentSelected.index, time);
					IsAutoCenter		= false;
				} 
			}
			yield return null;
		}
	}

	/// <summary>
	/// Returns null once the index is past the real cells, or before any cells have been built.
	/// </summary>
	public RoomGallery_RoomCell GetRoomByIndex(int index) {
		if(cellList!=null && index < cellList.Count) {
			return cellList[index];
		}
		return null;
	}

	/// <summary>
	/// Clicks are ignored during a drag, and clicking the current cell does nothing. Travel time is
	/// 0.3 s per cell, so two cells away takes 0.6 s.
	/// </summary>
	void OnClickRoom(RoomGallery_RoomCell cell) {
		if(isOnDrag)
			return;
		if(cell!=currentSelectedCelll) {
			float time = Mathf.Abs(cell.index - currentSelectedCelll.index ) * CELL_MOVE_INTERVAL;
			GotoRoom(cell.index, time);
			PlaySFXMoveStart();
			StopSFX( time );
		}
	}

	/// <summary>
	/// Out-of-range indices fall back to 0. The content moves to the negative of the cell's local
	/// x, which centers the cell. Both the instant path and the tween path end in
	/// DelayAutoCenterOver.
	/// </summary>
	public void GotoRoom(int index, float moveTime = 1f) {
		IsMoveToCell = false;
		IsAutoCenter = false;
		if(index<0 || index >= cellList.Count)
			index = 0;
		RoomGallery_RoomCell cell = cellList[index];
		float x = -cell.transform.localPosition.x;

		if(moveTime > 0f) {
			IsMoveToCell		= true;
			m_scrollRect.inertia=false;
			iTween.MoveTo( m_contentNode.gameObject, iTween.Hash("x",x,"time",moveTime,"isLocal",true,"onComplete","DelayAutoCenterOver","onCompleteTarget",this.gameObject,"easetype",iTween.EaseType.easeInCubic) );
		} else {
			Vector3 pos = m_contentNode.localPosition;
			pos.x = x;
			m_contentNode.localPosition = pos;
			DelayAutoCenterOver();
		}
		if(onScrollMoveStart!=null)	onScrollMoveStart();
	}

	void OnAutoCenterOver() {
		IsMoveToCell = false;
		PlaySFX(m_StopMoving,false);
		if(onScrollMoveStop!=null)	onScrollMoveStop();
	}
	/// <summary>
	/// Any pending call is cancelled first, so back-to-back moves produce a single stop event, one
	/// frame later.
	/// </summary>
	void DelayAutoCenterOver () {
		CancelInvoke("OnAutoCenterOver");
		Invoke("OnAutoCenterOver",Time.deltaTime);
	}

	/// <summary>
	/// Cells are named "Cell_[i]" in InitCells. Placeholders never become the selection.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if(other.name.Contains("Cell")) {
			RoomGallery_RoomCell cell = other.gameObject.GetComponent<RoomGallery_RoomCell>();
			if(cell!=null && !cell.IsPlaceHolder)
				CurrentSelected		= cell;
		}
	}

	/// <summary>
	/// Fetches the room list again and rebinds each real cell according to its own index.
	/// </summary>
	public void ResetCells() {
		if(RoomManager.Instance()!= null) {
			m_roomInfoList = RoomManager.Instance().GetRoomList();
			cellNum = m_roomInfoList.Count;
		}
		if(cellList!=null && cellList.Count>0) {
			for(int i=0,c = cellList.Count;i<c; ++i) {
				RoomGallery_RoomCell cell = cellList[i];
				if(cell!=null) {
					cell.Reset();
					cell.RoomInfo		= m_roomInfoList[cell.index];
				}
			}
		}
	}
	
	/// <summary>
	/// Cells are built only on the first call; later calls rebind the existing ones. Returns the
	/// unlocked cells in list order.
	/// </summary>
	public List<RoomGallery_RoomCell> UpdateData(List<RoomManager.RoomInfo> infoList) {
		m_roomInfoList = infoList;
		cellNum = m_roomInfoList.Count;
		if(cellList==null) {
			InitCells();
		}
		List<RoomGallery_RoomCell> list = new List<RoomGallery_RoomCell>();
		for(int i = 0; i<cellNum; ++i) {

			RoomManager.RoomInfo info = m_roomInfoList[i];
			RoomGallery_RoomCell cell = cellList[i];
			cell.RoomInfo		= info;
			if(cell.IsUnlocked) {
				list.Add(cell);
			}
		}
		
		return list;
	}

	/// <summary>
	/// If the clip is already set, nothing restarts, so repeated calls don't retrigger the same
	/// clip.
	/// </summary>
	void PlaySFX(AudioClip clip, bool isLoop=false) {
		if(AudioSource.clip!=clip) {
			AudioSource.Stop();
			AudioSource.clip = clip;
			AudioSource.loop = isLoop;
			AudioSource.Play();
		}
	}

	/// <summary>
	/// Plays the start clip, then after 0.2 s switches to the looping move clip. The switch happens
	/// only while the ScrollRect is enabled.
	/// </summary>
	public void PlaySFXMoveStart() {
		PlaySFX(m_StartMoving);
		if(m_scrollRect.enabled) {
			CancelInvoke("DelayPlaySFXMoving");
			Invoke("DelayPlaySFXMoving",0.2f);
		}
	}

	void DelayPlaySFXMoving () {
		PlaySFX(m_Moving,true);
	}

	/// <summary>
	/// Each call replaces any pending stop, so only the latest delay takes effect.
	/// </summary>
	public void StopSFX (float time=0.5f) {
		CancelInvoke("DelayStopSFX");
		Invoke("DelayStopSFX", time);
	}

	public void DelayStopSFX() {
		AudioSource.Stop();
	}
}
