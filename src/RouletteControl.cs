/*
 * Spins an arrow through a four-state cycle and reports the reward sector it stops on. StarRotate
 * stores a callback and enters TURBE, where Update raises the angular velocity by m_delta each
 * frame up to m_maxVelocity. HOLD then spins at full speed until a random angle of 0 to 360
 * degrees is used up, and SLOW lowers the velocity by m_delta each frame down to zero. Entering
 * IDLE highlights the child named after the reward level and plays the landing sound; half a
 * second later ArrowStop passes the level to the callback and destroys the object. While the
 * object is enabled, the pause button is hidden and the character's Rigidbody2D is kinematic.
 */
using UnityEngine;

public class RouletteControl : MonoBehaviour {

    public delegate void RewardDelegate(int rewardLevel);
    public enum RotativeState
    {
        IDLE,
        TURBE,
        HOLD,
        SLOW
    };

    [SerializeField]
    private float m_delta = 0.5f;

    [SerializeField]
    private float m_maxVelocity = 10;

    [SerializeField]
    private Transform m_arrow;

    [SerializeField]
    private Vector2[] m_rewardsAndRatios;

    [SerializeField]
    private GameObject m_mask;

    protected float m_randomAngle = 0;

    public AudioClip m_sfxSpin;
    public AudioClip m_sfxLand;

    private Rigidbody2D charRigidBody;
    private bool defaultKinematic;

    protected float m_angularVelocity = 0;
    protected RotativeState m_state;

    protected AudioSource m_kAudioSource;

    public RewardDelegate m_rewradHandle = null;

	void Init() {
        if(m_kAudioSource == null)
        {
            m_kAudioSource = this.GetComponent<AudioSource>();
        }
        if (m_kAudioSource == null)
        {
            Debug.LogError("AudioSource is miss!!");
        }
    }

    void SetState(RotativeState curState)
    {
        // Re-entering the current state is ignored, so OnStateChanged runs only on a real change;
        // since m_state starts as IDLE, the first call must name another state.
        if(m_state == curState)
        {
            return;
        }

        m_state = curState;
        OnStateChanged();
    }

    void OnStateChanged()
    {
        switch(m_state)
        {
            case RotativeState.IDLE:
                Invoke("ArrowStop", 0.5f);
                ShowFocus();

                //BGM
                m_kAudioSource.Stop();
                if (m_sfxLand)
                {
                    m_kAudioSource.clip = m_sfxLand;
                    m_kAudioSource.loop = false;
                    m_kAudioSource.Play();
                }

                break;
            case RotativeState.TURBE:
                m_angularVelocity = 0;

                //BGM
                {
                    if (m_sfxSpin)
                    {
                        m_kAudioSource.clip = m_sfxSpin;
                        m_kAudioSource.loop = true;
                        m_kAudioSource.Play();
                    }
                }

                break;
            case RotativeState.HOLD:
                // With m_maxVelocity 10 and a drawn angle of 180, HOLD lasts 180 / 10 = 18 seconds
                // before SLOW begins.
                m_randomAngle = Random.Range(0, 1.0f) * 360;
                break;
            case RotativeState.SLOW:

                break;
            default:
                break;
        }
    }

	void Update () {
        switch (m_state)
        {
            case RotativeState.IDLE:
                break;
            case RotativeState.TURBE:
                // The change is per frame, not per second: with m_delta 0.5 and m_maxVelocity 10,
                // the speed-up takes 20 frames.
                m_angularVelocity += m_delta;
                if (m_angularVelocity >= m_maxVelocity)
                {
                    m_angularVelocity = m_maxVelocity;
                    SetState(RotativeState.HOLD);
                }
                break;
            case RotativeState.HOLD:
                m_randomAngle -= m_angularVelocity * Time.deltaTime;
                if (m_randomAngle <= 0)
                {
                    SetState(RotativeState.SLOW);
                }
                break;
            case RotativeState.SLOW:
                m_angularVelocity -= m_delta;
                if (m_angularVelocity <= 0)
                {
                    SetState(RotativeState.IDLE);
                }
                break;
            default:
                break;
        }

        // The arrow turns clockwise at m_angularVelocity degrees per second in every state but
        // IDLE, so it stays fixed once the reward is read.
        if (m_state != RotativeState.IDLE)
        {
            // • Rotate an object around the given axis by the passes number of degrees.
            m_arrow.Rotate(new Vector3(0, 0, -1) * m_angularVelocity * Time.deltaTime);
        }
	}

    /// <summary>
    /// Entries are read as x = reward level and y = upper bound, and the first entry whose bound
    /// exceeds the ratio wins, so bounds must be in ascending order. For entries (3,60), (2,180),
    /// (1,360) an angle of 90 returns 2; a null array or no match returns 1.
    /// </summary>
    int CalculateRewardLevel(float randomRatio)
    {
        if(null != m_rewardsAndRatios)
        {
            for(int index = 0; index < m_rewardsAndRatios.Length; index ++)
            {
                if(randomRatio < m_rewardsAndRatios[index].y)
                {
                    return (int)m_rewardsAndRatios[index].x;
                }
            }
        }

        // default ...
        return 1;
    }

    void ShowFocus()
    {
        // The arrow rotates toward negative z, so subtracting its Euler z from 360 gives the
        // clockwise angle from zero rotation; for example, 270 becomes 90.
        float z = m_arrow.localRotation.eulerAngles.z;
        z = 360 - z;

        string strTransformName = CalculateRewardLevel(z).ToString();
        // The child must be named with the reward level's number, such as "2", for the highlight
        // to apply.
        Transform trans = transform.FindChild(strTransformName);
        if(trans)
        {
            SetSortingLayer.UpgradeSortingOrder(trans, 5);
        }

        if (m_mask)
        {
            m_mask.SetActive(true);
        }
    }

    void ArrowStop()
    {
        // The arrow does not turn in IDLE, so this reads the same level that ShowFocus
        // highlighted.
        float z = m_arrow.localRotation.eulerAngles.z;
        z = 360 - z;
        if(m_rewradHandle != null)
        {
            m_rewradHandle(CalculateRewardLevel(z));
        }

        // remove
        Destroy(gameObject, 0.3f);
    }

    public void StarRotate(RewardDelegate rewardHandle)
    {
        // A null callback starts nothing and leaves the arrow idle.
        if(rewardHandle != null)
        {
            Init();
            m_rewradHandle = rewardHandle;
            SetState(RotativeState.TURBE);
            Helper.GetGameController().RecycleBin(gameObject);
        }
    }

    void OnEnable()
    {
        UIInfo UI = SingletonBehaviour<UIManager>.Instance().InfoUI();
        if (UI != null)
        {
            UI.PauseButton.gameObject.SetActive(false);
            UI.isEnablePause = false;
        }

        // The original isKinematic value is saved so that OnDisable can restore it.
        charRigidBody = SingletonBehaviour<GameController>.Instance().GetCharacter().GetComponent<Rigidbody2D>();
        defaultKinematic = charRigidBody.isKinematic;
        charRigidBody.isKinematic = true;
    }

    void OnDisable()
    {
        UIInfo UI = SingletonBehaviour<UIManager>.Instance().InfoUI();
        if (UI != null)
        {
            UI.PauseButton.gameObject.SetActive(true);
            // Pausing is allowed again once the button is shown.
            UI.isEnablePause = true;
        }

        charRigidBody.isKinematic = defaultKinematic;
    }
}
