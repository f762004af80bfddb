/*
 * Runs a door-shuffle reveal that ends in a room popup. Init gives every child sprite named "door"
 * a closed-door sprite taken from a shuffled room list and puts the given room's door on the
 * reward door. It then restarts the door animation, hooks DropDoor to the end of the controller's
 * first clip, and shows the host after one second with a looping sound. DropDoor releases the
 * reward door's physics body. The public ShowHouse then shows the house, moves the parent away and
 * schedules ShowPopup. OnBack hides the popup and calls ToReset, which puts the objects back so
 * Init can run again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIRoomGacha_Old : MonoBehaviour 
{
	/// <summary>
	/// Seconds ShowHouse waits before ShowPopup runs.
	/// </summary>
	public float m_delayShowPopup = 1f;
	/// <summary>
	/// Hidden in Awake and ToReset and shown by LateShow; the audio source is only fetched in Awake
	/// when this is assigned.
	/// </summary>
	public Transform m_host;
	
	/// <summary>
	/// Child sprites named "door", ordered right to left by x; built once, on the first Init.
	/// </summary>
	protected List<tk2dSprite> m_doors;
	public Transform m_rewardDoor;
	
	/// <summary>
	/// Position of m_rewardDoor within m_doors, set by RandomDoors; keeps its old value when the
	/// reward door is not among them.
	/// </summary>
	protected int m_rewardDoorIndex;
	
	public Animator m_kAnimator;
	
	protected string m_title = string.Empty;
	
	[SerializeField]
	private Transform m_popupGachaRoom;
	[SerializeField]
	private ScoreToUnlockRoom sScoreBanner;
	
	public ParticleSystem m_rewardVfx;
	public Transform m_house;
	public tk2dSprite m_houseDoor;
	
	public AudioClip m_sfxDoorsLoop; ///< when wait for gacha
	public AudioClip m_sfxDoorDrop; ///< play when reward reveal
	public AudioClip m_sfxPopUp;		///< play when popup dialog roll out.

	/// <summary>
	/// Set by SetRewardDoor and read later by ShowHouse and ShowPopup.
	/// </summary>
	protected RoomManager.RoomInfo m_roomInfo;
	protected bool m_isMaxLevel = false;
	protected AudioSource m_kAudioSource;

	private void Awake()
	{
		if(m_host)
		{
			m_host.gameObject.SetActive(false);
			m_kAudioSource = GetComponent<AudioSource>();
		}
	}
	
	private void InitDoors()
	{
		// Inactive children are included; the loop then drops every sprite not named "door", and
		// decrements i so the element shifted into slot i is also checked.
		m_doors = new List<tk2dSprite>( GetComponentsInChildren< tk2dSprite >(true) );
		for(int i = 0; i < m_doors.Count; ++i)
		{
			if(m_doors[i].name != "door")
			{
				m_doors.RemoveAt(i);
				--i;
			}
		}
		
		// Larger x sorts first, so index 0 is the rightmost door. The comparer never returns 0,
		// even for equal x.
		m_doors.Sort( delegate(tk2dSprite a, tk2dSprite b)
		{
			int rt = 0;
			if(a.transform.position.x > b.transform.position.x)
				rt = -1;
			else
				rt = 1;
			
			return rt;
		});
	}
	
	public void Init(string title, RoomManager.RoomInfo kRoomInfo, bool maxLevel = false)
	{
		// Doors are gathered once; later Init calls reuse the list.
		if(m_doors == null)
		{
			InitDoors();
		}	
		
		// RandomDoors must come first because it sets m_rewardDoorIndex, which SetRewardDoor uses.
		RandomDoors();
		SetRewardDoor(title, kRoomInfo);
		
		if(m_kAnimator)
		{
			m_kAnimator.Play("doors_move", -1, 0);
			
			RuntimeAnimatorController runtimeController = m_kAnimator.runtimeAnimatorController;
			
			AnimationClip clip = runtimeController.animationClips[0];
			if(clip)
			{
				float endframe = clip.length;
				AnimationEvent evt = new AnimationEvent();
				evt.time = endframe;
				evt.functionName = "DropDoor";
				
				// Clearing the clip's events first keeps repeated Init calls from stacking
				// DropDoor events; any other events on that clip are dropped too.
				clip.events = null;
				clip.AddEvent(evt);
			}
		}
		
		m_isMaxLevel = maxLevel;

		// Uses a fixed one-second delay, not m_delayShowPopup.
		Invoke("LateShow", 1.0f);
	}
	
	void LateShow()
	{
		if(m_host)
		{
			m_host.gameObject.SetActive(true);
			if(m_sfxDoorsLoop)
			{
				m_kAudioSource.clip = m_sfxDoorsLoop;
				m_kAudioSource.loop = true;
				m_kAudioSource.Play();
			}
		}
	}
	
	void RandomDoors()
	{
		List<RoomManager.RoomInfo> LTemroom = Helper.GetRoomManager().GetRoomList();
		if(m_doors != null && LTemroom != null)
		{
			// Builds a reordered copy by inserting each room at a random index below the current
			// count.
			List<RoomManager.RoomInfo> LTem = new List<RoomManager.RoomInfo>();
			for(int i = 0; i < LTemroom.Count; ++i)
			{
				LTem.Insert(UnityEngine.Random.Range(0, LTem.Count), LTemroom[i]);
			}
			
			int Index = 0;
			for(int i = 0; i < m_doors.Count; ++i)
			{
				tk2dSprite s = m_doors[i];
				if(s != null)
				{
					// Door i takes room (i % 10) % count; with 12 doors and 4 rooms, door 11 gets
					// room 1. An empty room list makes the modulo throw.
					Index = i%10;
					Index = Index%LTem.Count;
					string sDoorSprite = LTem[Index].UIGachaDoorPath_;
					// The sprite name is the text after the first underscore with
					// "gacha_doorClose_" in front; if the underscore is missing or at index 0, the
					// sprite is left unchanged.
					int indexUnderscore = sDoorSprite.IndexOf("_");
					if(indexUnderscore > 0)
					{
						sDoorSprite = sDoorSprite.Substring(indexUnderscore + 1);
						sDoorSprite = "gacha_doorClose_" + sDoorSprite;
						s.SetSprite(sDoorSprite);
					}
					
					// Records which list slot holds the reward door, for SetRewardDoor.
					if(s.transform == m_rewardDoor)
					{
						m_rewardDoorIndex = i;
					}
				}
			}
		}
	}
	
	void SetRewardDoor(string title, RoomManager.RoomInfo kRoomInfo)
	{
		if(kRoomInfo != null)
		{
			m_roomInfo = kRoomInfo;
			m_title = title;
			if(m_rewardDoor != null)
			{
				tk2dSprite s = m_rewardDoor.GetComponent<tk2dSprite>();
				if(s)
				{
					string sDoorSprite = kRoomInfo.UIGachaDoorPath_;
					int indexUnderscore = sDoorSprite.IndexOf("_");
					if(indexUnderscore > 0)
					{
						sDoorSprite = sDoorSprite.Substring(indexUnderscore + 1);
						sDoorSprite = "gacha_doorClose_" + sDoorSprite;
						s.SetSprite(sDoorSprite);
						
						// Gives the same sprite to the list entry at m_rewardDoorIndex % 10 as
						// well.
						m_doors[m_rewardDoorIndex%10].SetSprite(sDoorSprite);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Called by the animation event that Init adds at the end of the clip.
	/// </summary>
	void DropDoor()
	{
		if(m_rewardDoor != null)
		{
			Rigidbody2D body = m_rewardDoor.GetComponent<Rigidbody2D>();
			// Turning kinematic off lets 2D physics move the door; ToReset turns it back on and
			// restores the door's position.
			if(body)
				body.isKinematic = false;
			
			if(m_rewardVfx)
			{
				m_rewardVfx.gameObject.SetActive(true);
				m_rewardVfx.Play();
			}
			
			if(m_sfxDoorDrop)
			{
				// Stops the looping door sound before the drop sound plays.
				m_kAudioSource.Stop();
				m_kAudioSource.PlayOneShot(m_sfxDoorDrop);
			}
		}
	}
	
	public void ShowHouse()
	{
		if(m_rewardVfx)
		{
			m_rewardVfx.Stop();
		}
		
		if(m_house)
		{
			m_house.gameObject.SetActive(true);
			if(m_houseDoor)
			{
				if(m_roomInfo != null)
				{
					// The sprite name is the path with its first nine characters removed; a
					// shorter path throws.
					m_houseDoor.SetSprite(m_roomInfo.UIGachaDoorPath_.Substring(9));
				}
			}
		}
		
		// Moves the parent 100 units up in world space; ToReset puts it back at local zero.
		transform.parent.position = 100.0f *Vector3.up;
		Invoke("ShowPopup", m_delayShowPopup);
	}
	
	/// <summary>
	/// Hides the effects, house and host, restores the door's physics and position, and stops the
	/// sound.
	/// </summary>
	void ToReset()
	{
		if(m_rewardVfx)
		{
			m_rewardVfx.gameObject.SetActive(false);
		}
		
		if(m_house)
		{
			m_house.gameObject.SetActive(false);
		}
		
		if(m_host)
		{
			m_host.gameObject.SetActive(false);
		}
		
		if(m_rewardDoor != null)
		{
			Rigidbody2D body = m_rewardDoor.GetComponent<Rigidbody2D>();
			if(body)
			{
				body.isKinematic = true;
				m_rewardDoor.localPosition = Vector3.zero;
			}
			
			UIDropDoor drop = m_rewardDoor.GetComponent<UIDropDoor>();
			if(drop)
			{
				drop.ToReset();
			}
		}
		
		transform.parent.localPosition = Vector3.zero;
		m_kAudioSource.Stop();
	}
	
	public void ShowPopup()
	{
		// At max level, a fixed "no new rooms" popup replaces the room details.
		if(m_isMaxLevel)
		{
			ShowPopupMaxRoom(m_roomInfo);
		}
		else
		{
			ShowPopupGachaRoom(m_title, m_roomInfo);
		}
		
		if(m_sfxPopUp)
			m_kAudioSource.PlayOneShot(m_sfxPopUp);
	}
	
	void ShowPopupGachaRoom(string title, RoomManager.RoomInfo ri)
	{
		if(m_popupGachaRoom == null)
			return;
		
 		Transform t = m_popupGachaRoom.FindChild("Title");
		if(t != null)
		{
			UnityEngine.UI.Text txt = t.GetComponent<UnityEngine.UI.Text>();
			if(txt != null)
			{
				txt.text = title;
			}
		}
		
		Transform t1 = m_popupGachaRoom.FindChild("Text1");
		if(t1 != null)
		{
			UnityEngine.UI.Text txt1 = t1.GetComponent<UnityEngine.UI.Text>();
			if(txt1 != null)
			{
                txt1.text = ri.m_name;
			}
		}
		
		Transform t2 = m_popupGachaRoom.FindChild("Text2");
		if(t2 != null)
		{
			UnityEngine.UI.Text txt2 = t2.GetComponent<UnityEngine.UI.Text>();
			if(txt2 != null)
			{
				// Level 1 shows the room's origin story; other levels show RoomManager's text for
				// that coin level.
				if(ri.CoinLevel == 1)
					txt2.text = ri.m_originStory;
				else
					txt2.text = RoomManager.Instance().GetCoinLevelText(ri.CoinLevel);
			}
		}
		
		Transform t3 = m_popupGachaRoom.FindChild("action name");
		if(t3 != null)
		{
			UnityEngine.UI.Text txtAction = t3.GetComponent<UnityEngine.UI.Text>();
			if(txtAction != null)
			{
				txtAction.text = ri.Action;
			}
		}

        Transform t4 = m_popupGachaRoom.FindChild("Picture");
        if (t4 != null)
        {
            Image img = t4.GetComponent<Image>();
            if (img != null)
            {
                // Loads the sprite from Resources using the door path itself, not the derived
                // closed-door name.
                img.overrideSprite = Resources.Load(ri.UIGachaDoorPath_, typeof(Sprite)) as Sprite;
            }
        }

        // Pause is disabled while the popup is open; OnBack enables it again.
        GameObject infoObj = UIManager.Instance().FindUI("UIInfo");
        if (infoObj != null)
        {
            UIInfo info = infoObj.GetComponent<UIInfo>();
            if (info != null)
            {
                info.EnablePause(false);
            }
        }
		
		m_popupGachaRoom.gameObject.SetActive(true);
	}
	
	void ShowPopupMaxRoom(RoomManager.RoomInfo ri)
	{
		if(m_popupGachaRoom == null)
			return;
		
		// Hides the share and play buttons and shows the prize button.
		Transform shared = m_popupGachaRoom.FindChild("BtnShared");
		if(shared != null)
			shared.gameObject.SetActive(false);
		
		Transform play = m_popupGachaRoom.FindChild("PlayButton");
		if(play != null)
			play.gameObject.SetActive(false);
		
		Transform Prize = m_popupGachaRoom.FindChild("ButtonPrize");
		if(Prize != null)
			Prize.gameObject.SetActive(true);
			
 		Transform t = m_popupGachaRoom.FindChild("Title");
		if(t != null)
		{
			UnityEngine.UI.Text txt = t.GetComponent<UnityEngine.UI.Text>();
			if(txt != null)
			{
				txt.text = "NO EVOLUTION";
			}
		}
		
		Transform t1 = m_popupGachaRoom.FindChild("Text1");
		if(t1 != null)
		{
			UnityEngine.UI.Text txt1 = t1.GetComponent<UnityEngine.UI.Text>();
			if(txt1 != null)
			{
				txt1.text = "SORRY,NO NEW ROOMS!";
			}
		}
		
		Transform t2 = m_popupGachaRoom.FindChild("Text2");
		if(t2 != null)
		{
			UnityEngine.UI.Text txt2 = t2.GetComponent<UnityEngine.UI.Text>();
			if(txt2 != null)
			{
				txt2.text = "YOU ALREADY ACHIEVE MAX!";
			}
		}
		
		Transform t3 = m_popupGachaRoom.FindChild("action name");
		if(t3 != null)
		{
			UnityEngine.UI.Text txtAction = t3.GetComponent<UnityEngine.UI.Text>();
			if(txtAction != null)
			{
				txtAction.text = ri.Action;
			}
		}
		
 		Transform t4 = m_popupGachaRoom.FindChild("Picture");
		if(t4 != null)
		{
			UnityEngine.UI.Image img = t4.GetComponent<UnityEngine.UI.Image>();
			if(img != null)
			{
                img.overrideSprite = Resources.Load(ri.UIGachaDoorPath_, typeof(Sprite)) as Sprite;
			}
		}

        GameObject infoObj = UIManager.Instance().FindUI("UIInfo");
        if (infoObj != null)
        {
            UIInfo info = infoObj.GetComponent<UIInfo>();
            if (info != null)
            {
                info.EnablePause(false);
            }
        }
		
		m_popupGachaRoom.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Closes the popup, enables pause again, reactivates the score banners and resets the reveal
	/// for the next Init.
	/// </summary>
	public void OnBack()
	{
		GameObject infoObj = UIManager.Instance().FindUI("UIInfo");
        if (infoObj != null)
        {
            UIInfo info = infoObj.GetComponent<UIInfo>();
            if (info != null)
            {
                info.EnablePause(true);
            }
        }
		
		m_popupGachaRoom.gameObject.SetActive(false);
		
		if(sScoreBanner != null)
        { 
			sScoreBanner.ActiveOptionBanners();
        }
		
		ToReset();
	} 
}
