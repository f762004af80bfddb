/*
 * Plays the room-reveal sequence and then its result popup. Init stores the title, room info and
 * max-level flag, moves the panel below view and schedules PlayRoomAnim after startAnimDelay. The
 * coroutine slides the panel up and loops the construction sound while stepping through
 * m_roomAnimFrames one at a time with rising pitch and volume; the last frame starts a random
 * scientist dance and the completion sound. After showPopupDelay it opens either the max-level
 * notice or the gacha room popup. Escape or OnClickBack hides the popup, and Reset returns the
 * panel to rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRoomGacha : MonoBehaviour
{
	public GameObject[]	m_roomAnimFrames;
	public GameObject	m_artNode;
	public SkeletonAnimation m_scientist;

	public AudioClip	m_sfxRoomConstruction;
	public AudioClip	m_sfxRoomComplete;
	public AudioClip	m_sfxPopUp;

	public UIPopupGachaRoom m_popupUI;
	public ScoreToUnlockRoom m_scoreBanner;

	private string					roomTitle;
	private float					initPosY;
	private RoomManager.RoomInfo	roomInfo;
	private bool					isMaxLevel;

	private float	startAnimDelay;
	private float	showPopupDelay;
	private float	animFrameInterval;

	private GameObject			curAnimFrame;
	/// <summary>
	/// Created lazily by the AudioSource property; Reset reads this field directly.
	/// </summary>
	private AudioSource			m_audioSource;
	public	AudioSource			AudioSource
	{
		get { 
			if(m_audioSource == null)
			{
				m_audioSource = gameObject.AddComponent<AudioSource>();
				m_audioSource.playOnAwake = false;
			}
			return m_audioSource;
		}
	}

	void Awake()
	{
		// Delays and frame interval are in seconds; initPosY is the local y the panel starts from
		// before sliding up to 0.
		initPosY			= -1050f;
		animFrameInterval	= 0.8f;
		startAnimDelay		= 1;
		showPopupDelay		= 2;

		// The art and popup start hidden so nothing shows until the animation runs.
		m_artNode.SetActive(false);
		m_popupUI.gameObject.SetActive(false);
	}

	public void Init(string title, RoomManager.RoomInfo info, bool maxLevel = false)
	{
		roomTitle	= title;
		roomInfo	= info;
		isMaxLevel	= maxLevel;

		transform.localPosition = new Vector3(0, initPosY, 0);

		AudioSource.Stop();
		// Invoke looks the method up by name, so renaming PlayRoomAnim breaks this call.
		Invoke("PlayRoomAnim", startAnimDelay);
	}

    //进度100%按下返回键展示Banner
    private void Update()
    {
        // Escape is handled only while the popup is visible, and the back callback closes it
        // through OnClickBack.
        if (m_popupUI.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Escape))       //当弹框处于活动状态且接受到返回键按键信息时
        {
            Singleton<GameManager>.Instance().BackFunction(7, () => 
            {
                OnClickBack();
            } 
            );
        }
    }

    private void InitAnim()
	{
		// Hides every frame and clears curAnimFrame so a replay starts from the first frame.
		int ln = m_roomAnimFrames.Length;
		for(int i = 0; i < ln; i++)
		{
			m_roomAnimFrames[i].SetActive(false);
		}
		curAnimFrame = null;

		m_artNode.SetActive(true);
	}

	private void PlayRoomAnim()
	{
		InitAnim();
		StartCoroutine("OnRoomAnim");
	}

	private IEnumerator OnRoomAnim()
	{
		float time = 1f;

		// Slides the panel to local y 0 over time seconds, and the wait of the same length starts
		// the frames once it arrives.
		iTween.MoveTo(	this.gameObject, iTween.Hash("time", time,
			"y", 0,
			"islocal", true
		));

		yield return new WaitForSeconds(time);

		PlaySFXDoorsLoop();

		int ln = m_roomAnimFrames.Length;
		for(int i = 0; i < ln; i++)
		{
			if(curAnimFrame != null)
			{
				curAnimFrame.SetActive(false);
			}
			curAnimFrame = m_roomAnimFrames[i];
			curAnimFrame.SetActive(true);

            if (i == ln - 1)
            {
                if (m_scientist != null)
                {
                    m_scientist.state.ClearTracks();
                    // Random.Range(1, 4) picks dance 1, 2 or 3.
                    m_scientist.state.SetAnimation(0, "scientist_crazy_dance" + UnityEngine.Random.Range(1, 4), true);
                }
				AudioSource.Stop();
				AudioSource.pitch = 1;
				AudioSource.volume = 1;
                AudioSource.PlayOneShot(m_sfxRoomComplete);
			}
			else
			{
				// Before the last frame, volume is 0.5 + 0.15(i+1) and pitch is 1 + 0.1(i+1):
				// frame 0 gives 0.65 and 1.1, and frame 2 gives 0.95 and 1.3. From frame 3 the
				// volume value passes 1, which AudioSource clamps to 1.
				AudioSource.volume = 0.5f + (i + 1) * 0.15f;
				AudioSource.pitch = 1 + (i + 1) * 0.1f;
			}

			yield return new WaitForSeconds(animFrameInterval);
		}

		yield return new WaitForSeconds(showPopupDelay);

		ShowPopup();
	}

	public void ShowPopup()
	{
		if(isMaxLevel)
		{
			ShowPopupMaxRoom(roomInfo);
		}
		else
		{
			ShowPopupGachaRoom(roomTitle, roomInfo);
		}

		PlaySFXPopup();
	}

	/// <summary>
	/// The max-level popup hides share and play, shows only the prize button and uses fixed English
	/// texts.
	/// </summary>
	private void ShowPopupMaxRoom(RoomManager.RoomInfo info)
	{
		if(m_popupUI == null)
		{
			return;
		}

		m_popupUI.m_BtnShared.gameObject.SetActive(false);
		m_popupUI.m_BtnPlay.gameObject.SetActive(false);
		m_popupUI.m_BtnPrize.gameObject.SetActive(true);

		m_popupUI.RoomInfo = info;

		m_popupUI.TitleText = "NO EVOLUTION";
		m_popupUI.NameText = "SORRY,NO NEW ROOMS!";
		m_popupUI.StoryText = "YOU ALREADY ACHIEVE MAX!";

		SetUIInfoPause(false);

		m_popupUI.gameObject.SetActive(true);
	}

	private void ShowPopupGachaRoom(string title, RoomManager.RoomInfo info)
	{
		Debug.Log("Show Popup Room");

		if(m_popupUI == null)
		{
			return;
		}

		m_popupUI.TitleText = title;
		m_popupUI.RoomInfo = info;

		SetUIInfoPause(false);

		m_popupUI.gameObject.SetActive(true);
	}

	private void SetUIInfoPause(bool flag)
	{
		UIInfo info = SingletonBehaviour<UIManager>.Instance().InfoUI();
		if(info != null)
		{
			info.EnablePause(flag);
		}
	}

	public void PlaySFXDoorsLoop()
	{
		AudioSource.Stop();
		AudioSource.clip = m_sfxRoomConstruction;
		AudioSource.loop = true;
		AudioSource.Play();
	}

	public void PlaySFXGetNewRoom()
	{
	}

	public void PlaySFXPopup()
	{
		AudioSource.Stop();
		AudioSource.PlayOneShot(m_sfxPopUp);
	}

	public void OnClickBack()
	{
		// The score banner options come back before the panel is reset.
		m_popupUI.gameObject.SetActive(false);

		if (m_scoreBanner != null)
            m_scoreBanner.ActiveOptionBanners();

		Reset();
	}

	public void Reset()
	{
		m_artNode.gameObject.SetActive(false);
		transform.localPosition = Vector3.zero;
		// Needs the audio source to exist already, which Init ensures by going through the
		// property.
		m_audioSource.Stop();
	}
}
