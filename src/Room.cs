/*
 * Base room behaviour that holds camera bounds, the next-room anchor, gravity and music. It
 * forwards enter, action-zone and exit events to GameController and reports level start and finish
 * to analytics by m_roomID. Input handlers and OnCrossDeadLine are empty virtuals for subclasses.
 * Reset passes on to the Resettable components gathered in Start.
 */
using UnityEngine;

public class Room : MonoBehaviour, Resettable
{
	private int 		  RoomID;
	[SerializeField] private Transform 	m_nextRoomPos;
    [SerializeField] private Transform 	m_cameraPositionMin;
    [SerializeField] private Transform 	m_cameraPositionMax;
    [SerializeField] private bool       m_scrollY;
	[SerializeField] private AudioClip 	m_roomMusic;
	[SerializeField] private Vector2 	m_gravity = new Vector2(0, -9.81f);

	/// <summary>
	/// Set through SetRoomID. It is used for analytics, IsMainRoom (where 0 means main) and
	/// GetRoomID.
	/// </summary>
	protected int 		  m_roomID;
	private Resettable[]  m_rs;
    public int 			  m_coinTotalNum = 0;
	
    protected virtual void Start()
    {        
		// Gathered once, so children added later are not reset. A Reset before Start does nothing
		// because the array is still null.
		m_rs = GetComponentsInChildren<Resettable>();
    }

    public Vector3 GetNextRoomPosition()
    {
        return m_nextRoomPos.position;
    }

    public Vector3 GetCameraMinPosition()
    {
        return m_cameraPositionMin.position;
    }

    public Vector3 GetCameraMaxPosition()
    {
        return m_cameraPositionMax.position;
    }

    public bool GetScrollY()
    {
        return m_scrollY;
    }


    /// <summary>
    /// The clip plays looped from the main camera's AudioSource. Nothing happens if there is no
    /// main camera or source.
    /// </summary>
    private void PlayMusic()
    {
        // 播放music
        Camera cam = Camera.main;
        if (cam)
        {
            AudioSource audioSource = cam.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                // 播放前先停止
                audioSource.Stop();
                audioSource.clip = m_roomMusic;
                audioSource.loop = true;
                audioSource.Play();
            }
        }
    }

    public void PauseMusic()
    {
        Camera cam = Camera.main;
        if (cam)
        {
            AudioSource audio = cam.GetComponent<AudioSource>();
            if (audio != null)
            {
                audio.Pause();
            }
        }
    }

    public virtual void OnEnterRoom()
	{
        // Gravity is global in Physics2D, so each room entered replaces the previous room's value.
        Physics2D.gravity = m_gravity;
		
		// 播放Music
        PlayMusic();

        SingletonBehaviour<GameController>.Instance().OnEnterRoom(this);

        StatisticsAnalytics.StartLevel(m_roomID);
    }

    public virtual void OnEnterDoorOpen()
    {
    }

    public virtual void OnEnterActionZone()
    {
        SingletonBehaviour<GameController>.Instance().OnEnterActionZone(this);
    }

    public virtual void OnExitActionZone()
    {
        SingletonBehaviour<GameController>.Instance().OnExitActionZone(this);
    }

    public virtual void OnExitRoom()
    {
        SingletonBehaviour<GameController>.Instance().OnExitRoom(this);

        StatisticsAnalytics.FinishLevel(m_roomID);
    }

    public virtual void OnTouch(Vector3 position)
    {        
    }
    public virtual void OnHold(Vector3 position)
    {
    }
    public virtual void OnRelease(Vector3 position)
    {  
    }

    public virtual void OnCrossDeadLine(Collider2D other)
    {
        
    }
    public AudioClip GetMusic()
    {
        if (m_roomMusic == null)
        {
            Debug.LogError("room music is miss");
            return null;
        }

        return m_roomMusic;
    }

    public bool IsMainRoom()
    {
        if (m_roomID == 0)
        {
            return true;
        }

        return false;
    }
    public virtual int GetRoomID()
    {
        // For a RoomBase with an ID of zero or less, it logs an error and returns -1. Other Room
        // types return the stored value as it is.
        if (m_roomID <= 0 && this is RoomBase)
        {
            Debug.LogError("Room ID is Miss!");
            return -1;
        }
        return m_roomID;
    }
    public void SetRoomID(int roomID)
    {
        m_roomID = roomID;
    }
    public virtual void Restart()
    {
    }

    public virtual void Reset()
    {
        if (m_rs != null)
        {            
            for (int i = 0; i < m_rs.Length; ++i)
            {
                Resettable r = m_rs[i];
                if (r == null)
                {
                    continue;
                }

                // Destroyed components compare false in Unity, so they are cleared from the array
                // and skipped on later resets.
                if (!(r as MonoBehaviour))
                {
                    m_rs[i] = null;
                    continue;
                }

                // 自己是Room的子Room
                if (r is Room)
                {
                    continue;
                }

                r.Reset();
            }
        }
    }
}
