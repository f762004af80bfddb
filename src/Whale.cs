/*
 * Controls a pursuer with three alternative models (m_sharkEasy, m_sharkMedium, m_sharkHard); it
 * follows the player through lanes and eats piranhas that reach its mouth. SetLevelValues picks
 * the active model, shift timing and speed, and loops the sleep animation. Navigate sets the
 * follower and plays the ready animation followed by the open-mouth loop. While following, Update
 * copies the follower's horizontal velocity, moves between three lanes through Shift, and tilts
 * toward the velocity. CatchAFish collects fish only during the open-mouth loop, and the swallow
 * Spine event eats them in one batch. Sink or the exit collider end the chase.
 */
using UnityEngine;
using System.Collections.Generic;

public class Whale : MonoBehaviour, Resettable
{
    /// <summary>
    /// GetLevelAniName appends these suffixes to the active model's base name; the medium model
    /// uses _redy in place of the ready suffix.
    /// </summary>
    const string	ANI_NAME_POSTFIX_SLEEP		= "_sleep";       // 休眠动画名后缀
    const string	ANI_NAME_POSTFIX_READY		= "_ready";       // 准备动画名后缀
    const string	SPINE_EVENT_NAME_SWALLOW	= "eat_fish";   // 吃鱼事件

    /// <summary>
    /// Set by SetLevelValues, and only when the chosen model exists; played by Navigate.
    /// </summary>
    private AudioClip	m_soundMouthOpen;			// 嘴张开声音
    [SerializeField]
    public AudioClip	FishIn;                     // 鱼即将被啃食声音

    /// <summary>
    /// Range of vertical speeds, in units per second, for one lane change; replaced by
    /// SetLevelValues.
    /// </summary>
    private MinMax  _ShiftSpeed     = new MinMax(1f, 2f);             // 范围内上下偏移速度
    /// <summary>
    /// Seconds between lane changes; the countdown is redrawn after every Shift.
    /// </summary>
    private MinMax  _IntervalShift  = new MinMax(4f, 5f);             // 切换时间间隔
    /// <summary>
    /// Fish accepted by CatchAFish that are waiting for the swallow event. EatFish clears the list;
    /// Init destroys the fish in it.
    /// </summary>
    private List<GameObject>	m_fishInMouth = new List<GameObject>();	// 嘴巴中鱼的集合

    /// <summary>
    /// Non-null means the whale is chasing, which selects the following branch in Update.
    /// </summary>
    private GameObject	_follower;
    /// <summary>
    /// -1, 0 or 1; starts at 0.
    /// </summary>
    private int		_curLane;                                       // 当前大头鱼在哪条通道
    private float	_shiftTimer;                                    // 切换倒计时
    /// <summary>
    /// Time left in the current vertical move; while it is positive the shift countdown is paused.
    /// </summary>
    private float	_transitionTimer;
    private float	_newLevel;
    /// <summary>
    /// Vertical speed reapplied every frame during a lane transition.
    /// </summary>
    private float	_velocityy;
    private bool	_sinking;                                       // 下潜完毕

    /// <summary>
    /// Degrees per second for tilting while following; the sink rotation uses the faster value
    /// below.
    /// </summary>
    private float	m_rotateSpeed = 15f;                            // 旋转
    private float	m_sinkRotateSpeed = 180f;
    private Rigidbody2D m_rigidbody2D;
    /// <summary>
    /// Captured in Start and restored by Reset.
    /// </summary>
    private Vector2     m_initLocalPos;

    [SerializeField]
    private GameObject m_vfxSwallow    = null;	                    // 吞食特效

    [SerializeField]
    private GameObject m_sharkEasy; public AudioClip m_sfxEasy;
    [SerializeField]
    private GameObject m_sharkMedium; public AudioClip m_sfxMedium;
    [SerializeField]
    private GameObject m_sharkHard; public AudioClip m_sfxHard;
    private AudioSource m_kAudioSource;
    [SerializeField]
    private AudioClip	m_soundChompFish	= null;

    private eDifficulty	m_difficultyType;

    /// <summary>
    /// Start must have run before Reset, because Init uses the cached rigidbody.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(true);

        transform.localPosition = m_initLocalPos;
        _sinking = false;
        GetComponent<Collider2D>().enabled = true;
        Init();
    }

    /// <summary>
    /// Removes the swallow handler so a pending event from an earlier run cannot fire. Makes the
    /// body kinematic with no gravity, destroys any held fish, and levels the rotation.
    /// </summary>
    void Init()
    {
        SkeletonAnimation ske = GetComponentInChildren<SkeletonAnimation>();
        if (ske)
        {
            ske.Reset();

            ske.state.Event -= SpineAniEventDelegate;
        }

        _follower = null;
        m_rigidbody2D.gravityScale = 0;
        m_rigidbody2D.velocity = Vector2.zero;
        m_rigidbody2D.isKinematic = true;
        _shiftTimer = _IntervalShift.RandomBetween();

        for (int i = 0; i < m_fishInMouth.Count; i++)
        {
            Destroy(m_fishInMouth[i]);
        }

        m_fishInMouth.Clear();

        transform.localEulerAngles = Vector3.zero;
    }

    void Start()
    {
        // The rigidbody is cached before Init, which uses it.
        m_rigidbody2D = GetComponent<Rigidbody2D>();
        m_initLocalPos = transform.localPosition;

        m_kAudioSource = GetComponent<AudioSource>();

        Init();
    }

    // SpineAniEventDelegate will be a delegate that matches Spine.AnimationState.EventDelegate.
    // Read the delegate's parameter list for information about the event object.
    private void SpineAniEventDelegate(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // The handler unsubscribes before eating, so each batch is eaten once; CatchAFish
        // subscribes again when the next fish arrives into an empty list.
        if (e.Data.name.Equals(SPINE_EVENT_NAME_SWALLOW))
        {
            state.Event -= SpineAniEventDelegate;
            EatFish();
        }
    }

    /// <summary>
    /// For each held fish, spawns the swallow VFX at its position and calls BeEaten if it is a
    /// Piranha. One chomp sound plays per non-empty batch, then the list is cleared.
    /// </summary>
    void EatFish()
    {
        for (int i = 0; i < m_fishInMouth.Count; i++)
        {
            GameObject vfx = TriggerToAddVFXR.CreateAndPlayVFX(m_vfxSwallow);
            if (vfx)
            {
                vfx.transform.position = m_fishInMouth[i].transform.position;
            }

            Piranha piranha = m_fishInMouth[i].GetComponent<Piranha>();
            if (piranha)
            {
                piranha.BeEaten();
            }
        }

        //播放咬破血肉的声音
        if (m_fishInMouth.Count > 0)
        {
            m_kAudioSource.PlayOneShot(m_soundChompFish);
        }
        m_fishInMouth.Clear();
    }

    /// <summary>
    /// Duplicates are ignored. A fish is accepted only while track 0 plays the base animation with
    /// no suffix, which is the open-mouth loop.
    /// </summary>
    public void CatchAFish(GameObject fish)
    {
        if (m_fishInMouth.Contains(fish))
        {
            return;
        }

        SkeletonAnimation ske = GetComponentInChildren<SkeletonAnimation>();
        if (ske == null)
        {
            return;
        }

        Spine.AnimationState s = ske.state;
        if (s == null)
        {
            return;
        }

        // Example: with the easy model active the base name is whale, so a fish arriving during
        // whale_ready is rejected.
        if (!s.GetCurrent(0).Animation.Name.Equals(GetLevelAniName(string.Empty)))
        {
            return;
        }

        m_fishInMouth.Add(fish);
        // Subscribing only on the first fish adds the handler once per batch.
        if (m_fishInMouth.Count == 1)
        {
            ske.state.Event += SpineAniEventDelegate;
        }
    }

    /// <summary>
    /// Touching the object named colliderWhaleOut ends the chase: the whale is launched upward at 8
    /// units/s with its collider off and starts sinking.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name.Equals("colliderWhaleOut"))
        {
            Vector2 vel = m_rigidbody2D.velocity;
            vel.y = 8.0f;
            m_rigidbody2D.velocity = vel;

            Collider2D collider = GetComponent<Collider2D>();
            collider.enabled = false;
            m_rigidbody2D.isKinematic = true;
            _follower = null;
            _sinking = true;
        }
    }

    /// <summary>
    /// Ends the chase the same way as the exit collider, but sends the whale downward at 10
    /// units/s.
    /// </summary>
    public void Sink()
    {
        Collider2D collider		= GetComponent<Collider2D>();
        collider.enabled		= false;
        m_rigidbody2D.isKinematic		= true;
        _follower				= null;

        Vector2 vel				= m_rigidbody2D.velocity;
        vel.y					= -10f;
        m_rigidbody2D.velocity			= vel;
        _sinking				= true;
    }

    /// <summary>
    /// Restarts the shift countdown with the new interval. A model is switched only when its own
    /// reference is set, and all three references are then used. Finally the skeleton is reset and
    /// the sleep animation loops.
    /// </summary>
    public void SetLevelValues(Vector3 scale, MinMax intervalShift, MinMax shiftSpeed, eDifficulty difficultyType)
    {
        _IntervalShift = intervalShift;
        _shiftTimer = _IntervalShift.RandomBetween();
        _ShiftSpeed = shiftSpeed;

        transform.localScale = scale;

        m_difficultyType	= difficultyType;
        switch (difficultyType)
        {
        case eDifficulty.EASY:
            if (m_sharkEasy)
            {
                m_sharkEasy.SetActive(true);
                m_sharkMedium.SetActive(false);
                m_sharkHard.SetActive(false);

                m_soundMouthOpen	= m_sfxEasy;
            }
            break;
        case eDifficulty.MEDIUM:
            if (m_sharkMedium)
            {
                m_sharkEasy.SetActive(false);
                m_sharkMedium.SetActive(true);
                m_sharkHard.SetActive(false);

                m_soundMouthOpen	= m_sfxMedium;
            }
            break;
        case eDifficulty.HARD:
            if (m_sharkHard)
            {
                m_sharkEasy.SetActive(false);
                m_sharkMedium.SetActive(false);
                m_sharkHard.SetActive(true);

                m_soundMouthOpen	= m_sfxHard;
            }
            break;
        default:
            break;
        }
        SkeletonAnimation ske = GetComponentInChildren<SkeletonAnimation>();
        if(ske)
        {
            ske.Reset();
            string ani = GetLevelAniName(ANI_NAME_POSTFIX_SLEEP);
            // An empty name means no model is active, so no animation is set.
            if (ani.Length > 0)
            {
                ske.state.SetAnimation(0, ani, true);
            }
        }
    }

    /// <summary>
    /// Starts following. Medium and hard levels also report an encounter mission event.
    /// </summary>
    public void Navigate(GameObject follower)
    {
        _follower				= follower;

        if(m_difficultyType == eDifficulty.MEDIUM)
        {
            MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.EncounterShark));
        }
        else if(m_difficultyType == eDifficulty.HARD)
        {
            MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.EncounterSeal));
        }

        SkeletonAnimation ske = GetComponentInChildren<SkeletonAnimation>();
        if(ske)
        {
            ske.Reset();
            string ani = GetLevelAniName(string.Empty);
            if (ani.Length > 0)
            {
                // The ready clip plays once, and the base loop is queued on the same track to
                // follow it.
                ske.state.SetAnimation(0, GetLevelAniName(ANI_NAME_POSTFIX_READY), false);
                ske.state.AddAnimation(0, ani, true, 0);
            }

            if (m_kAudioSource)
            {
                if (m_soundMouthOpen != null)
                {
                    m_kAudioSource.PlayOneShot(m_soundMouthOpen);
                }
            }
        }
    }

    /// <summary>
    /// Checks activeInHierarchy in the order easy, hard, medium, and returns an empty string if
    /// none is active. Example: with the hard model active and the _sleep suffix, the result is
    /// seals_sleep.
    /// </summary>
    string GetLevelAniName(string postFix)
    {
        string aniName		= string.Empty;
        if (m_sharkEasy.activeInHierarchy)
        {
            aniName			= "whale";
            aniName			+= postFix;
        }
        else if(m_sharkHard.activeInHierarchy)
        {
            aniName			= "seals";
            aniName			+= postFix;
        }
        else if (m_sharkMedium.activeInHierarchy)
        {
            aniName			= "shark";
            if (postFix.Equals(ANI_NAME_POSTFIX_READY))
            {
                aniName		+= "_redy";
            }
            else
            {
                aniName		+= postFix;
            }
        }

        return aniName;
    }

    /// <summary>
    /// The middle lane picks up or down with equal odds, and either edge lane returns to the
    /// middle. The lane number changes even if a room lookup below then fails.
    /// </summary>
    void Shift()
    {
        // 0: 中间, 1: 上, -1: 下
        if (_curLane == 0)
        {
            // 从中间向上方或下方移动
            int ret = Random.Range(0, 2);
            if (ret == 1)
            {
                _curLane++;
            }
            else
            {
                _curLane--;
            }
        }
        else if (_curLane == -1)
        {
            // 从下到中间
            _curLane++;
        }
        else if (_curLane == 1)
        {
            // 从上到中间
            _curLane--;
        }

        Room room = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
        if (room == null)
        {
            return;
        }

        Transform posWater = room.transform.FindChild("posWater");
        if (posWater == null)
        {
            return;
        }

        Transform posBottom = room.transform.FindChild("posLaneBottom");
        if (posBottom == null)
        {
            return;
        }

        // One third of the water-to-bottom height. The target y is the lane marker plus half of
        // that; for example, water at 6, bottom at 0 and top marker at 4 give a len of 2 and a
        // target of 5.
        float len		= (posWater.position.y - posBottom.position.y) / 3f;

        Transform target = null;
        switch (_curLane)
        {
        case 0:
            target		= room.transform.FindChild("posLaneMedium");
            break;
        case 1:
            target		= room.transform.FindChild("posLaneTop");
            break;
        case -1:
            target		= room.transform.FindChild("posLaneBottom");
            break;
        default:
            break;
        }

        if (target)
        {
            Vector3 newPos	= transform.position;
            newPos.y		= target.position.y + len * 0.5f;
            _newLevel		= newPos.y;

            // x is unchanged, so the normalized direction is straight up or down. Example: moving
            // from y 3 to 5 at speed 1.5 gives vy 1.5 and a transition time of 2/1.5 ≈ 1.33 s.
            var dist		= (newPos - transform.position).normalized;
            dist			*= _ShiftSpeed.RandomBetween();
            _velocityy		= dist.y;

            Vector3 vel		= m_rigidbody2D.velocity;
            vel.y			= dist.y;
            m_rigidbody2D.velocity		= vel;

            _transitionTimer = Vector3.Distance(newPos, transform.position) / Mathf.Abs(dist.y);
        }
    }

    private void Update()
    {
        if (_follower)
        {
            Vector2 vel			= m_rigidbody2D.velocity;
            vel.x				= _follower.GetComponent<Rigidbody2D>().velocity.x;
            m_rigidbody2D.velocity		= vel;

            // During a transition vy is reapplied every frame. In the frame the timer runs out, vy
            // is set to 0.
            if (_transitionTimer > 0f)
            {
                vel				= m_rigidbody2D.velocity;
                vel.y			= _velocityy;
                _transitionTimer -= Time.deltaTime;
                if (_transitionTimer < 0f || _transitionTimer.Equals(0f))
                {
                    vel.y		= 0f;
                }

                m_rigidbody2D.velocity		= vel;
            }
            else
            {
                // The countdown runs only between transitions.
                _shiftTimer -= Time.deltaTime;
                if (_shiftTimer < 0)
                {
                    Shift();

                    _shiftTimer = _IntervalShift.RandomBetween();
                }
            }

            UpdateDirection();
        }
        else
        {
            if (_sinking)
            {
                // Turns clockwise at 180°/s toward 270, which points down. Because Euler angles
                // read as 0 to 360, a step that lands between 180 and 270 snaps to exactly 270.
                if (transform.localEulerAngles.z != 270) {
                    transform.Rotate(Vector3.forward, -m_sinkRotateSpeed * Time.deltaTime);
                    if (transform.localEulerAngles.z < 270)
                    {
                        if (transform.localEulerAngles.z > 180)
                        {
                            transform.localEulerAngles = new Vector3(0, 0, 270);
                        }
                    }
                }
            }

            if (_sinking)
            {
                Renderer whaleRenderer = GetComponentInChildren<Renderer>();
                // Once the child renderer is not visible to any camera, the sinking whale
                // deactivates itself.
                if (!whaleRenderer.isVisible)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// True when turning counterclockwise is the shorter way. Example: r 350 and t 10 give l =
    /// -340, which is below -180, so the result is true; r 10 and t 350 give l = 340, so the result
    /// is false.
    /// </summary>
    private bool UpRotate(float r, float t)
    {
        float l = t - r;
        if (l > 0 && l < 180 || l < -180)
        {
            return true;
        }

        return false;
    }

    // Turns the whale according to the direction of its movement
    private void UpdateDirection()
    {
        // An angle is computed only when moving right; otherwise the target angle is 0. Atan gives
        // values between -90 and 90, and negatives are wrapped to match localEulerAngles, so vx 4
        // and vy -4 give -45, which becomes 315.
        float direction = 0;
        float currentDirection = transform.localEulerAngles.z;
        if (m_rigidbody2D.velocity.x > 0)
        {
            direction = Mathf.Atan(m_rigidbody2D.velocity.y / m_rigidbody2D.velocity.x) * Mathf.Rad2Deg;
        }
        if (direction < 0)
        {
            direction += 360;
        }

        if (direction == currentDirection) return;

        if (UpRotate(currentDirection, direction))
        {
            // If a step passes the target, the angle snaps to it.
            transform.Rotate(Vector3.forward, m_rotateSpeed * Time.deltaTime);

            // rotate边界修正
            if (!UpRotate(transform.localEulerAngles.z, direction))
            {
                transform.localEulerAngles = new Vector3(0, 0, direction);
            }
        }
        else
        {
            transform.Rotate(Vector3.forward, -m_rotateSpeed * Time.deltaTime);

            // rotate边界修正
            if (UpRotate(transform.localEulerAngles.z, direction))
            {
                transform.localEulerAngles = new Vector3(0, 0, direction);
            }
        }
    }
}
