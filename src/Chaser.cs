/*
 * Drives a chasing enemy that runs right, sprints now and then, and kills the character it bites
 * unless that character's escape or cactus skill steps in. SetDifficulty copies one ChaserDegree
 * into the live fields through Init, then StartRun puts the chaser in its normal running state.
 * Update counts down the timers that switch between normal and sprint, and FixedUpdate pushes
 * harder during a sprint. OnStateChanged sets velocity, audio and effects for each transition. A
 * collision with the player picks a bite animation and stores the target; Spine events from that
 * animation then settle the bite in EatEvent and SickEvent.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;

public class Chaser : Killer
{
    /// <summary>
    /// EAT_ANIAMTION serves as both the animation started on collision and the event name EatEvent
    /// listens for; EAT_SICK_EVENT is the event SickEvent listens for.
    /// </summary>
    private const string EAT_ANIAMTION = "eat";
    private const string EAT_FOOD_ANIMATION = "eatdogfood";
    private const string EAT_SICK_ANIMATION = "eat_cactus";
    private const string RUN_ANIMATION = "run";
    private const string RUN_OPEN_ANIMATION = "open";
    private const string OPEN_RUN_ANIMATION = "open2";
    private const string EAT_SICK_EVENT = "sick";

    /// <summary>
    /// One tuning set per difficulty; Init reads entries 0, 1 and 2, so the list needs at least
    /// three entries.
    /// </summary>
    [System.Serializable]
    public class ChaserDegree
    {
        public int speed;
        public float m_minInterval;
        public float m_maxInterval;

        public float m_acceleration;
        public float m_maxSpeed;
        public float m_holdTime;

        public bool m_canSprint;
    }
    public List<ChaserDegree> m_degreeList;

    private enum eChaserState
    {
        STATE_IDLE,
        STATE_NORMAL,
        STATE_SPRINT
    }

    private bool m_canSprint;

    /// <summary>
    /// Defaults only; Init overwrites all of these from the chosen ChaserDegree.
    /// </summary>
    private int m_speed = 12;
    private float m_minInterval = 1f;
    private float m_maxInterval = 2f;

    private float m_acceleration = 1.0f;
    private float m_maxSpeed = 15f;
    private float m_holdTime = 1f;

    // sprint
    private float m_interval;
    /// <summary>
    /// m_holdTimer counts down how long a sprint lasts, and m_interval counts down the normal
    /// running time before the next sprint.
    /// </summary>
    private float m_holdTimer;

    /// <summary>
    /// Screen width in world units, set in StartRun and used as the divisor for the camera size
    /// ratio.
    /// </summary>
    protected float m_initialDistance;

    protected ChaseRoom m_room;

    /// <summary>
    /// The sprint effect and the extra sprint audio source are created on the first sprint; leaving
    /// a sprint destroys the effect but only stops the audio, which is reused later.
    /// </summary>
    protected GameObject m_sprintVfx;

    private AudioSource m_audioSprint;

    /// <summary>
    /// Caches the last requested animation so SetAnimation does not restart one that is already
    /// playing.
    /// </summary>
    private string m_currentAnimation = RUN_ANIMATION;

    private CharacterBase m_target;

    private SkeletonAnimation m_skeletonAnimation;

    private eDifficulty m_difficulty;

    /// <summary>
    /// The chaser stays still until StartRun moves it out of idle.
    /// </summary>
    private eChaserState m_state = eChaserState.STATE_IDLE;

    [SerializeField] private AudioClip m_audioDogChase;

    [SerializeField] private AudioClip m_audioDogChomp;

    [SerializeField] private AudioClip m_soundDogTurboBoost;

    [SerializeField] private AudioClip m_soundEatFood;

    /// <summary>
    /// If there is no SkeletonAnimation, the method returns before the room lookup, so m_room is
    /// never set.
    /// </summary>
    void Start()
    {
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (m_skeletonAnimation == null)
        {
            Debug.LogError("SkeletonAnimation is miss");
            return;
        }
        m_skeletonAnimation.state.Event += EatEvent;
        m_skeletonAnimation.state.Event += SickEvent;

        m_room = gameObject.GetComponentInParent<ChaseRoom>();
    }

    /// <summary>
    /// Difficulty values outside the three cases keep index 0, the EASY tuning.
    /// </summary>
    private void Init()
    {
        int index = 0;

        switch (m_difficulty)
        {
            case eDifficulty.EASY: index = 0;
                break;
            case eDifficulty.MEDIUM: index = 1;
                break;
            case eDifficulty.HARD: index = 2;
                break;
        }

        m_speed = m_degreeList[index].speed;

        m_minInterval = m_degreeList[index].m_minInterval;
        m_maxInterval = m_degreeList[index].m_maxInterval;

        m_acceleration = m_degreeList[index].m_acceleration;
        m_maxSpeed = m_degreeList[index].m_maxSpeed;
        m_holdTime = m_degreeList[index].m_holdTime;

        m_canSprint = m_degreeList[index].m_canSprint;
    }

    /// <summary>
    /// Resolves a bite when the eat animation fires its event: an escape skill wins first, then an
    /// effective cactus, and only otherwise does the target die.
    /// </summary>
    void EatEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals(EAT_ANIAMTION))
        {
            if (m_target != null)
            {
                SkillEscapeChaser skillEscape = m_target.GetComponent<SkillEscapeChaser>();
                if (skillEscape != null && skillEscape.CanEscape())
                {
                    skillEscape.Sprint();
                    // Reset rebuilds the animation state, which drops the handlers added in Start;
                    // both handlers are re-added below so later bites still resolve.
                    m_skeletonAnimation.Reset();
                    SetAnimation(RUN_ANIMATION, true);
                    // The state is left unchanged here; only the velocity goes back to normal
                    // running speed after the reset.
                    GetComponent<Rigidbody2D>().velocity = Vector3.right * m_speed;
                    m_skeletonAnimation.state.Event += EatEvent;
                    m_skeletonAnimation.state.Event += SickEvent;

                    return;
                }

                SkillCactus skillCactus = m_target.gameObject.GetComponent<SkillCactus>();
                if (skillCactus && skillCactus.IsEffective(this))
                {
                    skillCactus.SetEaten();
                    // Any earlier subscription is removed before the handler is added, so a later
                    // "eat" event runs this method once.
                    m_skeletonAnimation.state.Event -= EatEvent;
                    m_skeletonAnimation.state.Event += EatEvent;
                    SetState(eChaserState.STATE_IDLE);
                    return;
                }
            }

            // For a plain bite the chaser goes idle, which zeroes its velocity and stops its
            // looping audio, before the target dies.
            SetState(eChaserState.STATE_IDLE);
            if (m_target != null)
            {
                m_target.Die(this, null);
            }
            if (GetComponent<AudioSource>() && m_audioDogChomp)
            {
                GetComponent<AudioSource>().PlayOneShot(m_audioDogChomp);
            }
        }
    }

    /// <summary>
    /// Fired by the cactus-eating animation; gives the cactus skill god mode if that skill still
    /// counts against this chaser.
    /// </summary>
    void SickEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals(EAT_SICK_EVENT))
        {
            SkillCactus skillCactus = m_target.gameObject.GetComponent<SkillCactus>();
            if (skillCactus && skillCactus.IsEffective(this))
            {
                skillCactus.SetGodMode();
            }
        }
    }

    /// <summary>
    /// Spine is only called when the name changes, so asking again for the current animation does
    /// not restart it.
    /// </summary>
    void SetAnimation(string anim, bool loop)
    {
        if (m_currentAnimation != anim)
        {
            m_skeletonAnimation.state.SetAnimation(0, anim, loop);
            m_currentAnimation = anim;
        }
    }

    /// <summary>
    /// As an End handler it removes itself first, so it runs once for each subscription.
    /// </summary>
    void OpenRun(Spine.AnimationState state, int trackIndex)
    {
        state.End -= OpenRun;
        SetAnimation(OPEN_RUN_ANIMATION, true);
    }

    /// <summary>
    /// Skipped entirely while idle, so no animation swap, camera change or position event happens
    /// then.
    /// </summary>
    void RefrehByDistance()
    {
        if (m_state == eChaserState.STATE_IDLE)
        {
            return;
        }

        // check free distance
        int mask = 1 << LayerMask.NameToLayer("Player");
        RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, Vector2.right, Mathf.Infinity, mask);
        if (hitInfo.collider != null)
        {
            float distance = Mathf.Abs(hitInfo.point.x - transform.position.x); ;
            // Only switches between run and open2, so bite or food animations are never replaced
            // here. Within 4 units the open-mouth run plays; farther away the plain run plays.
            if (distance < 4.0f)
            {
                if (m_currentAnimation == RUN_ANIMATION)
                {
                    SetAnimation(OPEN_RUN_ANIMATION, true);
                }
            }
            else
            {
                if (m_currentAnimation == OPEN_RUN_ANIMATION)
                {
                    SetAnimation(RUN_ANIMATION, true);
                }
            }
            // Ratio of the current gap to the screen width; for example, a width of 17.78 units
            // and a gap of 8.89 gives 0.5.
            m_room.SetCameraSize(distance / m_initialDistance);
        }

        // Sends the chaser's x position every frame while it is not idle.
        PlayerEventParam param = new PlayerEventParam();
        param.pe = RoDPlayerEvent.PE_ROBOTDOG;
        param.paramF = transform.position.x;
        Singleton<PlayerEventMgr>.Instance().SendEvent(param);
    }

    /// <summary>
    /// A sprint can only start from normal running and only when m_canSprint is set. A sprint
    /// always returns to normal after m_holdTime. On the frame a sprint starts, the second block
    /// already takes one deltaTime off the fresh hold timer.
    /// </summary>
    void Update()
    {
        if (m_canSprint && m_state == eChaserState.STATE_NORMAL)
        {
            m_interval -= Time.deltaTime;
            if (m_interval <= 0.0f)
            {
                SetState(eChaserState.STATE_SPRINT);
            }
        }
        if (m_state == eChaserState.STATE_SPRINT)
        {
            m_holdTimer -= Time.deltaTime;
            if (m_holdTimer <= 0.0f)
            {
                SetState(eChaserState.STATE_NORMAL);
            }
        }

        RefrehByDistance();

        SetColor(Color.red);
    }

    /// <summary>
    /// Scaling the force by mass makes m_acceleration a pure acceleration. When x speed passes the
    /// cap, the whole velocity is replaced, which also sets the vertical part to zero.
    /// </summary>
    void FixedUpdate()
    {
        if (m_state == eChaserState.STATE_SPRINT)
        {
            GetComponent<Rigidbody2D>().AddForce(Vector2.right * GetComponent<Rigidbody2D>().mass * m_acceleration);
            if (GetComponent<Rigidbody2D>().velocity.x > m_maxSpeed)
            {
                GetComponent<Rigidbody2D>().velocity = Vector2.right * m_maxSpeed;
            }
        }
    }

    /// <summary>
    /// Runs after m_state already holds the new state. It first tears down the sprint audio and
    /// effect when leaving a sprint, then sets up the new state.
    /// </summary>
    void OnStateChanged(eChaserState preState)
    {
        if (preState == eChaserState.STATE_SPRINT)
        {
            if (m_audioSprint != null)
            {
                m_audioSprint.Stop();
            }

            if (m_sprintVfx != null)
            {
                Destroy(m_sprintVfx);
                m_sprintVfx = null;
            }
        }

        switch (m_state)
        {
            case eChaserState.STATE_IDLE:
                {
                    GetComponent<Rigidbody2D>().velocity = Vector3.zero;

                    if (GetComponent<AudioSource>())
                    {
                        GetComponent<AudioSource>().Stop();
                    }
                }
                break;
            case eChaserState.STATE_NORMAL:
                {
                    GetComponent<Rigidbody2D>().velocity = Vector3.right * m_speed;
                    // Each entry into normal running draws a new wait between m_minInterval and
                    // m_maxInterval before the next sprint.
                    m_interval = Random.Range(m_minInterval, m_maxInterval);

                    if (GetComponent<AudioSource>() && GetComponent<AudioSource>().clip)
                    {
                        GetComponent<AudioSource>().loop = true;
                        GetComponent<AudioSource>().Play();
                    }
                }
                break;
            case eChaserState.STATE_SPRINT:
                {
                    // m_holdTimer is reset on each sprint entry, so every sprint lasts the full
                    // m_holdTime.
                    SingletonBehaviour<AudioManager>.Instance().Play(m_soundDogTurboBoost, transform);

                    m_holdTimer = m_holdTime;

                    if (m_audioSprint == null)
                    {
                        m_audioSprint = gameObject.AddComponent<AudioSource>();
                        if (m_audioSprint != null)
                        {
                            m_audioSprint.clip = m_audioDogChase;
                            m_audioSprint.loop = true;
                            m_audioSprint.Play();
                        }
                    }
                    else
                    {
                        m_audioSprint.Play();
                    }

                    if (m_sprintVfx == null)
                    {
                        m_sprintVfx = GameObject.Instantiate(Resources.Load("VFX/ChaserSprint")) as GameObject;
                        if (m_sprintVfx != null)
                        {
                            m_sprintVfx.transform.SetParent(transform);
                            m_sprintVfx.transform.localScale = Vector3.one;
                            // The effect is placed slightly behind and above the chaser's origin.
                            m_sprintVfx.transform.localPosition = new Vector3(-0.3f, 0.3f, 0f);

                            m_sprintVfx.GetComponent<ParticleSystem>().loop = true;
                            m_sprintVfx.GetComponent<ParticleSystem>().Play();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The kColor argument is not read. During a sprint, green and blue fall at 2 per second, so
    /// from 1 they pass 0.3 in about 0.35 s and are then set to 0.2, giving a red tint. Otherwise
    /// they rise at 4 per second and are set to 1 once above 0.9.
    /// </summary>
    void SetColor(Color kColor)
    {
        if (m_state == eChaserState.STATE_SPRINT)
        {
            if (m_skeletonAnimation.skeleton.g > 0.3f)
            {
                m_skeletonAnimation.skeleton.g -= Time.deltaTime * 2.0f;
                m_skeletonAnimation.skeleton.b -= Time.deltaTime * 2.0f;
            }
            if (m_skeletonAnimation.skeleton.g < 0.3f)
            {
                m_skeletonAnimation.skeleton.g = 0.2f;
                m_skeletonAnimation.skeleton.b = 0.2f;
            }
        }
        else
        {
            if (m_skeletonAnimation.skeleton.g < 0.9f)
            {
                m_skeletonAnimation.skeleton.g += Time.deltaTime * 4.0f;
                m_skeletonAnimation.skeleton.b += Time.deltaTime * 4.0f;
            }
            if (m_skeletonAnimation.skeleton.g > 0.9f)
            {
                m_skeletonAnimation.skeleton.g = 1f;
                m_skeletonAnimation.skeleton.b = 1f;
            }
        }

    }


    /// <summary>
    /// A request for the current state does nothing, so the OnStateChanged setup runs only on a
    /// real transition.
    /// </summary>
    void SetState(eChaserState state)
    {
        if (m_state == state)
        {
            return;
        }

        eChaserState preState = m_state;

        m_state = state;
        OnStateChanged(preState);
    }

    /// <summary>
    /// Touching dog food halts the chaser and loops the food animation; it does not resume running
    /// by itself.
    /// </summary>
    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("DogFood"))
        {
            Stop();
            EatFood();
        }
    }
    public void Stop()
    {
        SetState(eChaserState.STATE_IDLE);
    }

    public void EatFood()
    {
        SetAnimation(EAT_FOOD_ANIMATION, true);
        SingletonBehaviour<AudioManager>.Instance().Play(m_soundEatFood, transform);
    }

    /// <summary>
    /// The new speed takes effect the next time normal running is entered. A later SetDifficulty
    /// call overwrites it.
    /// </summary>
    public void SetSpeed(int givenSpeed)
    {
        this.m_speed = givenSpeed;
    }

    /// <summary>
    /// The entry point that starts the chase: Init loads the tuning first, so StartRun's normal
    /// state uses the chosen speed.
    /// </summary>
    public void SetDifficulty( eDifficulty difficulty )
    {
        m_difficulty = difficulty;

        Init();
        StartRun();
    }

    /// <summary>
    /// The state is set before the renderer sorting is changed, so the chaser starts moving even
    /// without a SkeletonAnimation.
    /// </summary>
    public void StartRun()
    {
        SetState(eChaserState.STATE_NORMAL);

        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (m_skeletonAnimation != null)
        {
            m_skeletonAnimation.GetComponent<Renderer>().sortingLayerName = "FGObjects";
            m_skeletonAnimation.GetComponent<Renderer>().sortingOrder = 2;
        }

        CharacterBase player = Helper.GetGameController().GetCharacter();
        if (player != null)
        {
            // unitScale is pixels per world unit; for example, a screen height of 1080 with an
            // orthographic size of 5 gives 108, and a width of 1920 then gives 17.78 units.
            float unitScale = Screen.height / 2.0f / Camera.main.orthographicSize;
            m_initialDistance = Screen.width / unitScale;
        }
    }

    /**
        @brief 碰撞发生
    */
    public override void OnCollisionEnter2D(Collision2D other)
    {
        // Only picks the bite animation and records the target; the bite itself happens when that
        // animation fires its Spine event.
        if (other.gameObject.CompareTag("Player"))
        {
            SkillCactus skillCactus = other.gameObject.GetComponent<SkillCactus>();
            if (skillCactus && skillCactus.IsEffective(this))
            {
                SetAnimation(EAT_SICK_ANIMATION, false);
            }
            else
            {
                SetAnimation(EAT_ANIAMTION, false);
            }

            m_target = other.gameObject.GetComponent<CharacterBase>();
        }
    }
}
