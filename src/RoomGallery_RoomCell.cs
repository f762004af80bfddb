/*
 * Holds one room's display data, copied from a RoomInfo, and shows it through property setters
 * that toggle child objects, sprite colors and sorting orders. For locked rooms, the getters mask
 * the name, story, action, level and coin level. Placeholders hide their content and button, and
 * selected cells hide their root. Clicks are passed on through onClickRoom.
 */
using System;
using UnityEngine;

public class RoomGallery_RoomCell : MonoBehaviour {

	public GameObject	m_rootObject;
	public tk2dSprite	m_roomImage;
	public tk2dSprite	m_rootImage;
	public tk2dSprite	m_trackImage_1;
	public tk2dSprite	m_trackImage_2;
	public GameObject	m_lockMark;
	public UnityEngine.UI.Text m_nameLab;

	public Canvas 		canvas;

	public UnityEngine.UI.Button m_roomBtn;
	const string TEXT_UNKNOWN_SHORT = "???";
	const string TEXT_UNKNOWN_LONG	= "??????";
	
	/// <summary>
	/// Placeholders still occupy grid space but show nothing and cannot be clicked.
	/// </summary>
	public bool IsPlaceHolder {
		get { return isPlaceHolder; }
		set {
			isPlaceHolder = value;

			m_rootObject.gameObject.SetActive(!isPlaceHolder);
			m_roomBtn.gameObject.SetActive(!isPlaceHolder);
		}
	}

	public float cellMinScale = 1f;
	public float cellMaxScale = 1.2f;
	public int index;
	
	private bool isPlaceHolder = false;

	private bool m_trackBaseSet = false;
	private int m_trackBase_1;
	private int m_trackBase_2;

	public float cellWidth;
	public float cellSpacing;
	private float sc;

	private bool isSelected;
	/// <summary>
	/// Applied uniformly to all axes. NaN values are ignored. The getter reads only the x axis.
	/// </summary>
	public float Scale {
		get { return m_rootObject.transform.localScale.x; }
		set {
			if(float.IsNaN(value))
				return;
			m_rootObject.transform.localScale = Vector3.one * value; 
		}
	}

	/// <summary>
	/// While selected, the root is hidden because the stage copy shows the room.
	/// </summary>
	public bool IsSelected {
		get { return isSelected; }
		set {
			isSelected = value; 
			m_rootObject.gameObject.SetActive(!isSelected);
		} 
	}

	RoomManager.RoomInfo m_info;
	public RoomManager.RoomInfo RoomInfo {
		get { return m_info; }
		set { SetRoomInfo(value); }
	}

	bool m_isUnlocked = false;
	public bool IsUnlocked {
		get { return m_isUnlocked; }
		set {
			m_isUnlocked = value;
			m_lockMark.SetActive(!m_isUnlocked);
		} 
	}

	bool m_isLockon;
	/// <summary>
	/// A lock-on cell is full white; any other cell is tinted 0.7 grey.
	/// </summary>
	public bool IsLockon {
		get { return m_isLockon; }
		set {
			m_isLockon = value;

			Color color = new Color(1f,1f,1f);
			if(!m_isLockon)
				color = new Color(0.7f,0.7f,0.7f);

			if(m_roomImage != null)
				m_roomImage.color = color;	
		} 
	}

	int	m_layerOrder = 40;
	/// <summary>
	/// The room image always sorts 4 below the root. For example, 40 gives a root order of 40 and
	/// an image order of 36.
	/// </summary>
	public int LayerOrder {
		get { return m_layerOrder; }
		set { 
			m_layerOrder = value;
			m_rootImage.SortingOrder = m_layerOrder;
			m_roomImage.SortingOrder = m_layerOrder-4;
		} 
	}

	string m_name;
	/// <summary>
	/// Empty for locked rooms, which leaves the name label blank.
	/// </summary>
	public string RoomName {
		get {
			if (IsUnlocked) {
				return m_name;
			}
			return string.Empty;
		}
	}
	string m_action;
	/// <summary>
	/// The localized action label followed by either the action or "???".
	/// </summary>
	public string RoomAction {
		get {
			string various = string.Empty;
			if (IsUnlocked) {
				various += TextHelper.Text("TXT_ACTION");
				various += m_action;
			} else {
				various += TextHelper.Text("TXT_ACTION");
				various += TEXT_UNKNOWN_SHORT;
			}
			return various;
		}
	}
	string m_story;
	public string RoomStory {
		get {
			if (IsUnlocked) {
				return m_story;
			}
			return TextHelper.Text("TXT_ROOM_LOCKED_DESC");
		}
	}

	/// <summary>
	/// For example, "Lv. 0" for any locked room.
	/// </summary>
	public string RoomLevelText {
		get {
			string levelText = "Lv. ";
			return levelText+RoomLevel;
		}
	}

	int m_level = 0;
	public int RoomLevel {
		get {
			if( IsUnlocked )
				return m_level;
			else
				return 0;
		}
	}

	int m_coinLv = 0;
	/// <summary>
	/// Returns -1 for locked rooms.
	/// </summary>
	public int CoinLevel {
		get { if( IsUnlocked )
				return m_coinLv;
			else
				return -1; 
		}
	}

	public Action<RoomGallery_RoomCell> onClickRoom = null;

	/// <summary>
	/// Setting IsLockon false gives the room image its dimmed tint.
	/// </summary>
	public void Init() {
		IsSelected			= false;
		IsPlaceHolder		= false;
		IsLockon			= false;
	}

	void OnTriggerEnter (Collider other) {
	}

	/// <summary>
	/// With a null info, only IsUnlocked changes, to false. The previous name, story, action, level
	/// and sprite stay as they were, and the name label becomes empty.
	/// </summary>
	public void SetRoomInfo(RoomManager.RoomInfo info) {
		if(info!=null) {
			m_info = info;

			IsUnlocked 		= info.m_isUnlocked;
			m_name			= info.m_name;
			m_story			= info.m_originStory;
			m_action		= info.Action;
			m_coinLv		= info.CoinLevel;
			m_level			= info.RoomLevel;
			m_roomImage.SetSprite(info.m_prefabName);

		} else {
			IsUnlocked		= false;
			Debug.LogWarning(">>>> RoomInfo is Null!!!");
		}
		m_nameLab.text = RoomName;

		// Offsets the original order by index*2, so repeated calls give the same order.
		if(!m_trackBaseSet) {
			m_trackBase_1	= m_trackImage_1.SortingOrder;
			m_trackBase_2	= m_trackImage_2.SortingOrder;
			m_trackBaseSet	= true;
		}
		// For example, a base order of 5 at index 3 gives 11. The base is read only once, so
		// rebinding the cell does not stack offsets.
		m_trackImage_1.SortingOrder		= m_trackBase_1 + index*2;
		m_trackImage_2.SortingOrder		= m_trackBase_2 + index*2;
	}

	/// <summary>
	/// Gives the cell's canvas its own sorting on the "UI" layer, at order 20.
	/// </summary>
	public void RestCanvas () {
		canvas.overrideSorting	= true;
		canvas.sortingLayerName	= "UI";
		canvas.sortingOrder		= 20;
	}

	public void OnClickBtnRoom () {
		if(onClickRoom!=null)
			onClickRoom(this);
	}

	/// <summary>
	/// Shows the lock mark and restores scale 1, but keeps the current RoomInfo until it is
	/// assigned again.
	/// </summary>
	public void Reset () {
		IsPlaceHolder	= false;
		IsSelected		= false;
		IsUnlocked		= false;
		Scale			= 1f;
		RestCanvas();
	}

}
