/*
 * Runs a player-controlled 2D runner character that plays Spine skeleton animations. SetState
 * records the previous state and calls OnStateChanged, which first undoes what the old state
 * changed (root bone rotation, animation speed, rotation lock, god-mode collider and body flags)
 * and then sets gravity, speed, animation, audio and effects for the new state. Input methods such
 * as Jump, Sprint, SwimDive and Flap change m_speed, the rigidbody or the state, while FixedUpdate
 * turns m_speed times m_speedMultiplier into horizontal velocity every physics step, decays sprint
 * speed and keeps a swimmer near m_waterHeight. Update handles game pause, the gravity-flip
 * rotation, the select-out exit, the ground shadow and the per-frame dive, flap and sprint
 * animations. Landing on the Floor layer returns the character to running and replays a jump
 * cached while airborne, and Die branches on the killer's death cause before either reviving or
 * invoking FinishDying two seconds later.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Spine.Unity;
using Characters;
using Spine;

/// <summary>
/// 玩家角色的基本类型，所有具有玩家功能的对象（包括佛偶），都是该类型或其子类型
/// </summary>
public class CharacterBase : MonoBehaviour
{
    /// <summary>
    /// Priority of a request made through SetAnimation: a higher value marks animations that
    /// default requests should not replace. ClearAnimationPriority also casts the value to a Spine
    /// track number, so PRIORITY_SKILL maps to track 2.
    /// </summary>
    public enum eAnimationPriority
    {
        PRIORITY_DEFAULT,       // 普通动作
        PRIORITY_PERFORMANCE,   // 开场动画
        PRIORITY_SKILL,         // 技能动画
    };

	// Spine动画表
    public const float  SWIM_DIVE_FORCE = 5f;
    public const float  GET_OUT_OF_WATER_FORCE = 700f;
    /// <summary>
    /// Multiplied by the negated vertical velocity in DropInWater, so a character entering water at
    /// -10 units/s gets an upward force of 40 × 10 = 400 that brakes its fall.
    /// </summary>
    public const float  DROP_IN_WATER_FORCE = 40f;
	/// <summary>
	/// Animation names are passed to the Spine state on track 0, after ModifyAnimation may swap in
	/// a skin- or skill-specific name, so they must exist in the skeleton data.
	/// </summary>
	public const string SWIM_ANIMATION 			= "swim";
	public const string DIVE_ANIMATION 			= "swim2";
	public const string RUN_ANIMATION  			= "run";
	public const string SPRINT_ANIMATION 		= "run_fast";
	public const string RUN_SPECIAL 			= "run_special";
	public const string JUMP_ANIMATION 			= "jump";
	public const string DOUBLE_JUMP_ANIMATION 	= "jump2";
	/// <summary>
	/// Played for a ground jump entered while m_cacheJumpCommand is set, and on half of all double
	/// jumps, which pick between this and DOUBLE_JUMP_ANIMATION at random.
	/// </summary>
	public const string CACHE_JUMP_ANIMATION	= "jump3";
	public const string JUMP_DOWN_ANIMATION		= "jumpdown";
	public const string DEATH_ANIMATION 		= "death";
	public const string DEATH_ANIMATION_BONE 	= "death_bone";
	public const string STAND_ANIMATION 		= "stand";
	public const string ELECTRICITY_DEATH_ANIMATION	= "death_shock";
	public const string CUT_DEATH_ANIMATION		 	= "death_cut";
	public const string DEATH_MEAT_ANIMATION	= "death_meat";
	public const string SLIME_DEATH_ANIMATION	= "death_slime";
	public const string IDLE_ANIMATION 			= "idle";
	public const string FLY_ANIMATION = "fly";
	public const string FLOAT_ANIMATION = "float";

	/// <summary>
	/// Instance field rather than a constant; its default equals DEATH_ANIMATION, so
	/// ModifyAnimation's fall branch also catches death-animation requests and swaps them while
	/// SkillEatFire is launched.
	/// </summary>
	public string FALL_ANIMATION = "death";


    /// <summary>
    /// 角色状态
    /// STATE_RUNNING：地面奔跑状态
    /// STATE_JUMPING：弹跳状态（从地面起跳，不停空中，将会落回地面，再次回到奔跑状态）
    /// STATE_SWIMMING：水中游泳状态（落水时的状态）
    /// STATE_FLAPPING：滞空状态（水上道具、热气球落水）
    /// STATE_IDLE：待机状态（游戏开始时的动画）
    /// STATE_DYING：死亡状态
    /// STATE_GOD: 无敌状态
    /// STATE_REVIVE: 复活状态
    /// STATE_INIT: 初始状态
    /// </summary>
    public enum eCharacterState
    {
        STATE_RUNNING,
        STATE_JUMPING,
        STATE_SWIMMING,
        STATE_FLAPPING,
        STATE_IDLE,
        /// <summary>
        /// Umbrella fall entered through StartFall: gravity off, constant downward velocity and
        /// free rotation.
        /// </summary>
        STATE_FALL,
        STATE_DYING,
        /// <summary>
        /// While in this state the collider is a trigger and the body kinematic; SetState refuses
        /// to leave it as long as SkillGodMode or GodModeBase reports that god mode is on.
        /// </summary>
        STATE_GOD,
        STATE_REVIVE,
        STATE_INIT,
		/// <summary>
		/// Exit state handled by Update and OnCollisionEnter2D: the object is destroyed once it
		/// falls below the main room's suck point, and it is the only named state that reaches the
		/// default branch of OnStateChanged.
		/// </summary>
		STATE_SELECTOUT,
    }

    /// <summary>
    /// Die branches on this value; FIRE also makes Update fade the skeleton, and GHOST keeps the
    /// rigidbody dynamic in FinishDying. GHOST, ROPE and LAVA have no branch of their own in Die.
    /// </summary>
    public enum eCharacterDeathCause
    {
		DEATH_CAUSE_DEFAULT,
        DEATH_CAUSE_ELECTRICITY,
        DEATH_CAUSE_LASER,
        DEATH_CAUSE_CHASER,
        DEATH_CAUSE_SLIME,
        DEATH_CAUSE_GIANT,
        DEATH_CAUSE_FIRE,
        DEATH_CAUSE_FEAR,
        DEATH_CAUSE_GHOST,
        DEATH_CAUSE_POO,
        DEATH_CAUSE_DUST,
        DEATH_CAUSE_JELLY,
		DEATH_CAUSE_ZIPLINE,
		DEATH_CAUSE_BEE,
		DEATH_CAUSE_OCTOPUS,
		DEATH_CAUSE_CROCODILE,
		DEATH_CAUSE_SMASH,
		DEATH_CAUSE_ROPE,
        DEATH_CAUSE_LAVA,
        DEATH_CAUSE_MUCUS,
        DEATH_CAUSE_PAINTING,
    };

    /// <summary>
    /// Extra flag kept beside the main state; reset to SCS_NONE in Awake and whenever running
    /// starts, and set by callers through SetSpecialState.
    /// </summary>
    public enum eSpecialCharState
    {
        SCS_NONE = 0,
        SCS_BEINGSHOTBYBARREL
    };

    /// <summary>
    /// Value outside the enum's members, held by m_deathCause until Die records a real cause, so
    /// the fire-fade check in Update stays false before any death.
    /// </summary>
    private static readonly eCharacterDeathCause UNDEFINED_DEATH_CAUSE = (eCharacterDeathCause)(-1);

    /// <summary>
    /// 和人物声音相关的资源路径
    /// </summary>
    public AudioClip m_soundCoins = null;

    /// <summary>
    /// Clips are set in the inspector and played on the object's first AudioSource, on m_audio2, or
    /// through AudioManager depending on the event.
    /// </summary>
    public AudioClip m_soundEnterWater = null;

    public AudioClip m_soundOutOfWater = null;

    public AudioClip m_soundSprint = null;

    public AudioClip m_soundFlap = null;

    public AudioClip m_soundFart = null;

    public AudioClip m_soundSwim = null;

    public AudioClip m_soundRun = null;

    public AudioClip m_soundRunSpecial = null;

    public AudioClip m_soundJump = null;

    public AudioClip m_soundDoubleJump = null;

    public AudioClip m_soundOnGround = null;

    public AudioClip m_soundSpeedUp = null;

    public AudioClip m_soundDeath = null;

    public AudioClip m_soundBurnt = null;

    public AudioClip m_soundChangeGravity = null;

    public AudioClip m_soundRocket = null;

    public AudioClip m_soundChangeZip = null;

    public AudioClip m_soundChangeDirection = null;

    public AudioClip m_soundBarrelEnter = null;

    public AudioClip m_soundBarrelShoot = null;

    public AudioClip m_soundPanic = null;

    public AudioClip m_soundHitOtherCharacter = null;

    public AudioClip m_soundFallAfterHitOther = null;


    public GameObject m_vfxTrailPrefab = null;  // 角色万一拖尾特效

    /// <summary>
    /// Instantiated in Die for DEFAULT and CROCODILE deaths and parented to the active room.
    /// </summary>
    public GameObject m_vfxBloodPrefab = null;  // 角色万一死亡时的血迹特效

    public GameObject m_magnetRegionPrefab = null;

    /// <summary>
    /// Spawned by DropInWater at the water surface and destroyed after its particle duration.
    /// </summary>
    public GameObject m_vfxDropInWater = null;

    /// <summary>
    /// Spawned by CutEvent when the skeleton fires a Spine event named "cut".
    /// </summary>
    public GameObject m_vfxCut = null;

    /// <summary>
    /// Spine root bone; DiveAnimation and FlapAnimation rotate it, OnStateChanged sets it back to 0
    /// when swimming or flapping ends and looks it up again when either state starts.
    /// </summary>
    private Bone m_rootBone = null;

    public Bone RootBone { get { return m_rootBone; } }

    private Bone m_body = null;

    /// <summary>
    /// Child Collider2D tagged "Player" found in Awake; disabled or turned into a trigger by death
    /// and god-mode handling.
    /// </summary>
    protected Collider2D m_collider= null;

    public Collider2D CCollider             { get { return m_collider; } }

    protected Rigidbody2D m_rigidbody       = null;

    public Rigidbody2D CRigidbody           { get { return m_rigidbody; } }

    protected Renderer m_render             = null;

    public Renderer Render                  { get { return m_render; } }

    /// <summary>
    /// Set by AttachUmbrella; opened and closed by the fall methods and destroyed on fire death or
    /// by DetachUmbrella.
    /// </summary>
    protected Umbrella m_umbrella = null;

    public AudioListener    m_audioListener = null;

    /// <summary>
    /// The state being left, read by OnStateChanged to undo that state's settings before applying
    /// the new one.
    /// </summary>
    private eCharacterState m_preCharacterState;

    /// <summary>
    /// Compared with the priority of each SetAnimation request; reset to default on death and by
    /// ClearAnimationPriority.
    /// </summary>
    protected eAnimationPriority    m_currentAniPriority;       // 当前正在播放的动画优先级

    private eSpecialCharState       m_specialCharState;

    /// <summary>
    /// True once the second jump of the current jump has been used; cleared when STATE_JUMPING is
    /// entered.
    /// </summary>
    private bool m_isDoubleJump = false;

    private bool m_cacheJumpCommand = false; // 记录在空中时玩家发出的起跳指令

    /// <summary>
    /// True between SwimDive and StopSwimDive; FixedUpdate pushes the swimmer down and
    /// DiveAnimation tilts the root bone while it is set.
    /// </summary>
    private bool m_isSwimDiving = false;

    public bool IsSwimDiving                { get { return m_isSwimDiving; } }

    /// <summary>
    /// Base horizontal speed; FixedUpdate writes m_speed × m_speedMultiplier into the rigidbody's x
    /// velocity each physics step.
    /// </summary>
    private float m_speed = 0f;

    public float SpeedX                     { get { return m_speed; } }           // Special: SpeedX

    /// <summary>
    /// Set by ChangeSpeed (0 freezes horizontal motion) and reset to 1 on entering running;
    /// m_diveMultiplier scales the swim-dive push and comes from DropInWater.
    /// </summary>
    private float m_speedMultiplier = 1f;  
    private float m_diveMultiplier = 1f;

    /// <summary>
    /// Sprint hold time: Sprint sets it to m_SpeedReducingDelay, SprintAnimation counts it down per
    /// frame, and FixedUpdate decays speed only after it drops below zero.
    /// </summary>
    private float _speedReducingTimer = 0f;

    /// <summary>
    /// Set by SetPause and cleared by SetResume so each acts once per pause, and checked by
    /// FixedUpdate to stop writing velocity.
    /// </summary>
    private bool m_isPause = false;

    /// <summary>
    /// Velocity saved by SetPause and restored by SetResume after the rigidbody sleeps.
    /// </summary>
    private Vector2 m_keepVelocity;

    /// <summary>
    /// Water surface y passed to DropInWater; FixedUpdate compares the position against it to set
    /// buoyant gravity.
    /// </summary>
    private float m_waterHeight;

    private int[] m_slotArray;

    private bool m_jumpWithFart;

    /// <summary>
    /// Applied to gravity during a gravity flip and divided back out in Update when the flip ends;
    /// at 1 the flip leaves the magnitude unchanged.
    /// </summary>
    private float _GravityScaleMultipler = 1f;

    private Vector3 m_diedPosition = new Vector3(0,0,0);

    /// <summary>
    /// Position recorded by Die before any death handling moves the body.
    /// </summary>
    public Vector3 DiedPosition             { get { return m_diedPosition; } }

    private eCharacterDeathCause m_deathCause = UNDEFINED_DEATH_CAUSE;

    private SkeletonAnimation m_skeletonAnimation;

    /// <summary>
    /// Logical name last requested, before ModifyAnimation substitutes a variant; the state code
    /// and SetAnimation compare against this, not against what the skeleton plays.
    /// </summary>
    protected string m_currentAnimation = string.Empty;

    /// <summary>
    /// Child transform named "character_shadow", positioned and scaled under the character by
    /// RefreshShadow.
    /// </summary>
    private Transform m_shadow;

    private Vector3 m_shadowScale = new Vector3(1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Bubble trail created when swimming starts and destroyed when it ends.
    /// </summary>
    private GameObject m_vfxSwimBubble;

    private float m_gengerateBubbleTimer;

    private float m_lastPositionX = 0;

    /// <summary>
    /// Fixed time of the last coin pickup; with m_nPicksInSequence it decides whether the next coin
    /// raises the pitch.
    /// </summary>
    private float m_lastpickingtime = 0;

    private int m_nPicksInSequence = 0;

    
    /// <summary>
    /// Separate source for coin sounds so pitch changes made in GetCoin do not affect other sounds.
    /// </summary>
    private AudioSource m_audioPick;

    /// <summary>
    /// Second source used for landing and water enter/exit sounds so they don't cut off the looping
    /// run sound.
    /// </summary>
    private AudioSource m_audio2;

    /// <summary>
    /// Ascending pitches for quick coin pickups; GetCoin reads an entry only while the count is
    /// below 7, so indexes 0 to 6 are reached.
    /// </summary>
    private float[] m_coinPitch = { 1.059f, 1.122f, 1.189f, 1.26f, 1.335f, 1.414f, 1.494f, 1.582f, 1.675f, 1.774f };


    /// <summary>
    /// Probability from 0 to 1 that a completed animation loop while running is followed by the
    /// special run; 0 disables it.
    /// </summary>
    [SerializeField]
    public float SpecialRunChance;

    /// <summary>
    /// Tuning for the ground shadow that shrinks and fades as the character rises above the floor.
    /// </summary>
    [Serializable]
    private class ShadowInfo
    {
        /// <summary>
        /// Overwritten in CreateShadow with the shadow's authored local scale, so the inspector
        /// value only matters when no shadow child exists.
        /// </summary>
        public Vector3 m_shadowMaxScale = new Vector3(1.0f, 1.0f, 1.0f);

        public Vector3 m_shadowMinScale = new Vector3(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// With m_scaleFactor, the shadow scale is max × (1 − factor × distance / this); at 0.5 and
        /// 2.4 a jump 2.4 units high halves the shadow.
        /// </summary>
        public float m_jumpMaxDistance = 2.4f;

        public float m_scaleFactor = 0.5f;
    }

    /// <summary>
    /// Inspector-set shadow tuning read by CreateShadow and RefreshShadow.
    /// </summary>
    [SerializeField]
    private ShadowInfo m_shadowInfo;

    /// <summary>
    /// Character id used with CharacterManager for skins, names, skill info and cooldown;
    /// GetCharacterID treats values of 0 or less as missing.
    /// </summary>
    protected int m_characterIndex = 101;

	// Scale
	public float m_jumpForce            = 11f;          // 跳跃高度
	/// <summary>
	/// Impulse handed to the jump behavior for the second jump; m_jumpForce is also reused by
	/// DeathBehavior for the death hop.
	/// </summary>
	public float m_againJumpForce       = 11f;          // 二次跳跃高度
	public float m_flapForce            = 300f;

	// Move
	public float m_InitSpeed            = 8f;          // 奔跑初始速度
	/// <summary>
	/// Added per Sprint call and capped at m_maxSpeed: from 8 the calls give 11, 14, then 15.
	/// </summary>
	public float m_sprintAdditionSpeed  = 3f;           // 疾跑增加速度
	/// <summary>
	/// Step for Mathf.MoveTowards each physics step, so returning from 14 to 8 takes 6 / 0.25 = 24
	/// fixed steps.
	/// </summary>
	public float m_sprintReductionSpeed = 0.25f;        // 疾跑速度（每fixed帧）衰减
	/// <summary>
	/// Caps the one-argument Sprint and sets SprintAnimation's time-scale curve so this speed plays
	/// at double speed.
	/// </summary>
	public float m_maxSpeed             = 15f;           // 疾跑最大速度
    /// <summary>
    /// Downward speed in STATE_FALL and SlowFall; StartFall replaces it.
    /// </summary>
    public float m_fallSpeed            = 10f;
    public  float    m_SpeedReducingDelay = 1.0f;        // 疾跑速度保持时间

    /// <summary>
    /// Starts at a value outside the enum so the first SetState(STATE_IDLE) in Awake does not hit
    /// the same-state early return.
    /// </summary>
    public  CharacterBase.eCharacterState   m_characterState = (eCharacterState)(-1);      // 玩家角色当前状态

    /// <summary>
    /// Gates the built-in second jump in Jump; when false only SkillAgainJump or a cached landing
    /// jump can follow the first jump.
    /// </summary>
    private bool           m_isDoubleJumpAllowed = true;

	// Swim
	public float   m_diveMaxAngle       = 30f;          // 水平笔直游泳时最大俯冲角度
	/// <summary>
	/// Degrees per second of dive tilt are m_diveMaxAngle / m_diveTime, so 30 and 1 give 30°/s.
	/// </summary>
	public float   m_diveTime           = 1f;           // 每次俯冲的动画时间
	
	/// <summary>
	/// Jump requests made while airborne within this distance above the floor are kept and replayed
	/// on landing.
	/// </summary>
	public float   m_closeFloorDistance = 1f;          // 接近地面（从空中接触地面的落地缓冲）的判定距离。

	// Drops
	public float   m_dropSpeed          = -3f;          // 当玩家下落速度小于该速度时，落下（围绕Y轴）
	/// <summary>
	/// FlapAnimation tilts toward minus this angle at m_dropMaxAangle / m_dropTime degrees per
	/// second and lifts back at m_dropMaxAangle / m_dropLiftTime.
	/// </summary>
	public float   m_dropMaxAangle      = 90f;          // 下落的最大角度
	public float   m_dropTime           = 1f;           // 下落的时间
	public float   m_dropLiftTime       = .5f;          // 再次升起（复位角度）的时间

    /// <summary>
    /// Set by AddFlyBehavior and cleared by StopFly; Flap logs an error and does nothing while it
    /// is null.
    /// </summary>
    private Characters.FlyBehavior    m_flyBehavior;  // 玩家角色当前携带的滞空道具

    /// <summary>
    /// Created lazily by the first Jump through AddJumpBehavior.
    /// </summary>
    private Characters.JumpBehavior m_jumpBehavior;

    /// <summary>
    /// Count of combo calls; ShowComboScore displays ten points per count.
    /// </summary>
    private int m_comboTimes = 0;

    /// <summary>
    /// Combo label fetched from the UIInfo screen on first use and cached.
    /// </summary>
    private ShowScore m_showScore = null;

	// UI
	public bool 	pauseToLoadingRoom = false;

    /// <summary>
    /// The four skill properties below fetch their component on first access and cache it; while a
    /// component is absent the lookup repeats on every access.
    /// </summary>
    private SkillGodMode    m_skillGod = null;

    public SkillGodMode Skill_God                 { get { if (m_skillGod == null) { m_skillGod = gameObject.GetComponent<SkillGodMode>(); } return m_skillGod; } }

    private GodModeBase    m_skillGodBase = null;

    public GodModeBase Skill_GodBase               { get { if (m_skillGodBase == null) { m_skillGodBase = gameObject.GetComponent<GodModeBase>(); } return m_skillGodBase; } }
		
	private SkillCactus	m_skillCacus = null;
	
	public	SkillCactus	Skill_Cacus					{ get { if( m_skillCacus == null ) { m_skillCacus = gameObject.GetComponent<SkillCactus>();} return m_skillCacus;} }
	
	private SkillShield	m_skillShield = null;
	
	public	SkillShield	Skill_Shield				{ get { if( m_skillShield == null ) { m_skillShield = gameObject.GetComponent<SkillShield>();} return m_skillShield;} }

    #region Event
    public delegate void EnterFloor(CharacterBase character);
    /// <summary>
    /// Raised when the character lands on a Floor collider from any state other than running, dying
    /// or reviving.
    /// </summary>
    public event EnterFloor OnEnterFloor;

    public delegate void DeadOnFloor(CharacterBase character);
    /// <summary>
    /// Raised from OnCollisionStay2D on every physics step that a dead character touches the floor,
    /// so handlers can run many times.
    /// </summary>
    public event DeadOnFloor OnDeadOnFloor;
    #endregion

    #region Lifecircle
	// Use this for initialization
    private void Awake()
    {
        // Runs first so the shadow's authored scale is captured as the maximum before any state
        // hides the shadow.
        CreateShadow();

        m_speed = m_InitSpeed;

        // Without a SkeletonAnimation and skeleton, Awake returns from the else branch, leaving
        // the rigidbody, renderer, audio sources and initial state unset.
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (m_skeletonAnimation != null &&
            m_skeletonAnimation.skeleton != null)
        {
            m_rootBone = m_skeletonAnimation.skeleton.FindBone("root");

            // When several child colliders carry the "Player" tag, the last one found is kept.
            foreach (var item in GetComponentsInChildren<Collider2D>())
            {
                //relative path with root
                if (item.gameObject.CompareTag("Player"))
                {
                    m_collider = item;
                }
            }

            // Returning here also skips the rigidbody, audio and state setup below.
            if (m_collider == null)
            {
                Debug.LogError("collider not found!");
                return;
            }


            // Lets OnComplete roll for the special run each time an animation on the skeleton
            // completes.
            m_skeletonAnimation.state.Complete += OnComplete;
        }
        else
            return;


        m_rigidbody = GetComponent<Rigidbody2D>();
        m_render = GetComponent<Renderer>();
        
        m_specialCharState = eSpecialCharState.SCS_NONE;
        
        // An existing listener is reused or one is added; it is switched off at the end of Awake
        // and switched on again by SetResume.
        m_audioListener = gameObject.GetComponent<AudioListener>();
        if (m_audioListener == null)
            m_audioListener = gameObject.AddComponent<AudioListener>();

        // Two extra sources are added in this order; the coin source gets its own pitch while
        // m_audio2 plays landing and water sounds.
        m_audioPick = gameObject.AddComponent<AudioSource>();
        m_audioPick.playOnAwake = false;

        m_audio2     = gameObject.AddComponent<AudioSource>();
        m_audioPick.playOnAwake = false;
        m_audio2.Stop();

        // 设置默认状态为：待机
        SetState(eCharacterState.STATE_IDLE);

        // Runs after SetState(STATE_IDLE), so the listener added or found above starts disabled.
        EnableAudioListener(false);

    }

    /// <summary>
    /// Read-only view of the special state; writes go through SetSpecialState.
    /// </summary>
    public eSpecialCharState SpecialState
    {
        get
        {
            return m_specialCharState;
        }
    }

    public void SetSpecialState(eSpecialCharState scs)
    {
        if(m_specialCharState != scs)
        {
            m_specialCharState = scs;
        }
    }
    #endregion

    #region State&Animation

    /// <summary>
    /// Ignores a request for the current state, any change away from god mode while a god skill is
    /// active, and any change once dying, so STATE_DYING cannot be left through this method. The
    /// old state is stored before the new one so OnStateChanged can undo it.
    /// </summary>
    public void SetState(eCharacterState state)
    {
        if (m_characterState == state)
            return;

        if (m_characterState == eCharacterState.STATE_GOD )
        {
            if (Skill_God != null && Skill_God.IsGod) {
                return;
            }

            // Checked separately from Skill_God because either component can hold god mode on.
            GodModeBase gm = GetComponent<GodModeBase>();
            if (gm && gm.IsGod()) {
                return;
            }
        }

        if (m_characterState == eCharacterState.STATE_DYING ) {
            return;
        }

        m_preCharacterState = m_characterState;
        m_characterState = state;
        OnStateChanged();

    }

    public eCharacterState GetState()
    {
        return m_characterState;
    }

    /// <summary>
    /// Virtual hook that first reverses what the previous state set and then configures the new
    /// one; subclasses overriding it take over both steps.
    /// </summary>
    protected virtual void OnStateChanged()
    {
        // Stops whatever the main source is playing, such as the looping run sound, before the new
        // state picks its own clip.
        GetComponent<AudioSource>().Stop();
		
		// Leaving water removes the bubble trail and levels the root bone that DiveAnimation
		// tilted.
		if (m_preCharacterState == eCharacterState.STATE_SWIMMING)
		{
			if (m_vfxSwimBubble != null)
			{
				Destroy(m_vfxSwimBubble);
				m_vfxSwimBubble = null;
			}
			m_rootBone.Rotation = 0;
		}
		else if (m_preCharacterState == eCharacterState.STATE_FLAPPING)
		{
			m_rootBone.Rotation = 0;
		}
        else if (m_preCharacterState == eCharacterState.STATE_RUNNING)
        {
            // SprintAnimation scales playback with speed while running, so it is reset to normal
            // here.
            m_skeletonAnimation.timeScale = 1f;
        }

        else if (m_preCharacterState == eCharacterState.STATE_FALL)
        {
            // Falling unlocks rotation, so leaving the fall resets the rotation and locks it
            // again.
            transform.rotation = Quaternion.identity;
            m_rigidbody.fixedAngle = true;
        }
        else if (m_preCharacterState == eCharacterState.STATE_GOD )
        {
            // Restores the solid collider and dynamic body that STATE_GOD switched off.
            m_collider.isTrigger = false;
            m_rigidbody.isKinematic = false;
        }


        switch (m_characterState)
        {
            case eCharacterState.STATE_RUNNING:
                // Running restores shadow, base speed, a speed multiplier of 1, a rightward
                // velocity, the looping run sound and gravity scale 2.
                ShowShadow(true);
				
				// Setting jumpdown first makes m_currentAnimation differ from "run", so the
				// AddAnimation below always queues the run loop after it; RefreshSkin sets a zero
				// mix for this pair so the switch is immediate.
				SetAnimation(JUMP_DOWN_ANIMATION, false);
                AddAnimation(eAnimationPriority.PRIORITY_DEFAULT,RUN_ANIMATION, true, 0);
                m_speed = m_InitSpeed;
                m_speedMultiplier = 1;
                m_rigidbody.velocity = Vector2.right * m_speed;
                GetComponent<AudioSource>().clip = m_soundRun;
                GetComponent<AudioSource>().loop = true;
                m_specialCharState = eSpecialCharState.SCS_NONE;
                GetComponent<AudioSource>().Play();
                SetGravityScale(2);
                break;

            case eCharacterState.STATE_JUMPING:
                // Each new jump resets the double-jump flag and SkillAgainJump's jump count.
                m_isDoubleJump = false;
                SkillAgainJump sa = GetComponent<SkillAgainJump>();
                if ( sa != null) {
                    sa.JumpTimesReset();
                }
                string animation = JUMP_ANIMATION;
                if (m_cacheJumpCommand)
                {
                    animation = CACHE_JUMP_ANIMATION;
                }
                    SetAnimation(animation, false);
                GetComponent<AudioSource>().clip = m_soundJump;
                GetComponent<AudioSource>().loop = false;
                GetComponent<AudioSource>().Play();
                break;

            // The bubble trail is loaded from Resources, parented one unit to the right, drawn on
            // the FGVFX sorting layer and started.
            case eCharacterState.STATE_SWIMMING:
                if (m_vfxSwimBubble == null)
                {
                    m_vfxSwimBubble = Instantiate(Resources.Load("VFX/SwimBubbleTrail")) as GameObject;
                    if (m_vfxSwimBubble != null) {
                        m_vfxSwimBubble.transform.SetParent(transform);
                        m_vfxSwimBubble.transform.localScale = Vector3.one;
                        m_vfxSwimBubble.transform.localPosition = Vector3.right;
                        m_vfxSwimBubble.GetComponent<Renderer>().sortingLayerName = "FGVFX";
                        m_vfxSwimBubble.GetComponent<ParticleSystem>().Play();
                    }
                }
                m_rootBone = m_skeletonAnimation.skeleton.FindBone("root");
                SetAnimation(SWIM_ANIMATION, true);
                m_speed = m_InitSpeed;
                ShowShadow(false);
                // Negative gravity makes the swimmer rise; FixedUpdate then replaces the scale
                // each step depending on the distance to the surface.
                SetGravityScale(-1);
                break;

			// Flapping plays the fly loop and hides a child Wings object when one exists.
			case eCharacterState.STATE_FLAPPING:
                m_rootBone = m_skeletonAnimation.skeleton.FindBone("root");
                SetAnimation(FLY_ANIMATION, true);
				if (m_preCharacterState != eCharacterState.STATE_FLAPPING)
				{
					Wings wing = GetComponentInChildren<Wings>();
					if (wing != null)
					{
						wing.gameObject.SetActive(false);
					}
				}
                
				break;

            // Clearing the logical name guarantees that the idle request below differs from it and
            // is played; speed 0 keeps FixedUpdate from moving the character, which it skips in
            // this state anyway.
            case eCharacterState.STATE_IDLE:
                m_currentAnimation = string.Empty;
                SetAnimation(IDLE_ANIMATION, true);
                // 设置水平速度
                m_speed = 0;
                ShowShadow(false);
                SetGravityScale(2);
                GetComponent<AudioSource>().clip = null;
                GetComponent<AudioSource>().Stop();
                break;

            // Same setup as idle but looping the swim animation.
            case eCharacterState.STATE_INIT:
                m_currentAnimation = string.Empty;
                SetAnimation(SWIM_ANIMATION, true);
                // 设置水平速度
                m_speed = 0;
                ShowShadow(false);
                SetGravityScale(2);
                GetComponent<AudioSource>().clip = null;
                GetComponent<AudioSource>().Stop();
                break;

			// Resetting the priority and clearing all tracks lets the death animation chosen in
			// Die play regardless of what was running.
			case eCharacterState.STATE_DYING:
                m_currentAniPriority = eAnimationPriority.PRIORITY_DEFAULT;
                m_skeletonAnimation.state.ClearTracks();
				GetComponent<AudioSource>().clip = m_soundDeath;
				GetComponent<AudioSource>().loop = false;
				GetComponent<AudioSource>().Play();
				GameObject obj = Singleton<GameManager>.Instance().GetGlobal();
				if (obj)
				{
					AudioSource audioSource = obj.GetComponent<AudioSource>();
					if (audioSource)
					{
						// The global object's audio is routed through its mixer group while dying;
						// STATE_REVIVE clears the group and replays it.
						AudioMixerGroup mixerGroup = obj.GetComponent<Global>().m_mixerGroup;
						audioSource.outputAudioMixerGroup = mixerGroup;
					}
				}
                // 停止背景音乐
                GameController gc = SingletonBehaviour<GameController>.Instance();
                // The active room's music is paused for the death.
                if (gc != null)
                {
                    Room room = gc.GetActiveRoom();
                    if (room != null)
                    {
                        room.PauseMusic();
                    }
                }
				break;

            // Gravity is off and velocity set straight down, so the fall speed stays constant
            // until another state or SprintFall changes it.
            case eCharacterState.STATE_FALL:
                SetAnimation(FLOAT_ANIMATION, true);
                // 设置水平速度
                m_speed = 0;
                ShowShadow(false);
                SetGravityScale(0);
                m_rigidbody.velocity = -Vector2.up * m_fallSpeed;
                m_rigidbody.fixedAngle = false;
                break;

            // Trigger collider and kinematic body make the character pass through obstacles; the
            // previous-state branch above undoes both.
            case eCharacterState.STATE_GOD:
                //设置为无敌状态时，触发器无效，碰撞无效
                m_collider.isTrigger = true;
                m_rigidbody.isKinematic = true;
                ShowShadow(false);
                break;

            // Undoes the mixer routing made when dying and restarts the global audio.
            case eCharacterState.STATE_REVIVE:
                GameObject gg = Singleton<GameManager>.Instance().GetGlobal();
                if (gg)
                {
                    AudioSource audioSource = gg.GetComponent<AudioSource>();
                    if (audioSource)
                    {
                        audioSource.outputAudioMixerGroup = null;
                        audioSource.Play();
                    }
                }
                break;

            // Among the named states only STATE_SELECTOUT lands here.
            default:
                SetGravityScale(2);
                break;
        }
    }

    /// <summary>
    /// Spine completion callback; while running a finished run loop rolls against SpecialRunChance,
    /// so 0.1 gives the special run on about one loop in ten. The special run plays once and the
    /// run loop is queued one second later.
    /// </summary>
    public void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (m_characterState == eCharacterState.STATE_RUNNING && 
            SpecialRunChance > UnityEngine.Random.Range(0f, 1f) &&
            m_currentAnimation == RUN_ANIMATION)
        {
            SetAnimation(RUN_SPECIAL, false);
            AddAnimation(eAnimationPriority.PRIORITY_DEFAULT, RUN_ANIMATION, true, 1);
            SingletonBehaviour<AudioManager>.Instance().Play(m_soundRunSpecial,transform);
        }
    }

    /// <summary>
    /// Called every Update while the game is paused; the flag makes only the first call save the
    /// velocity, sleep the body and freeze the animation.
    /// </summary>
    public void SetPause()
    {
        if (!m_isPause)
        {
            m_isPause = true;
            if (m_rigidbody)
            {
                m_keepVelocity = m_rigidbody.velocity;
                m_rigidbody.Sleep();
            }
            
            m_skeletonAnimation.timeScale = 0;
        }
    }

    /// <summary>
    /// Called every unpaused Update but acts only once after a pause, restoring the saved velocity,
    /// animation speed and audio listener.
    /// </summary>
    public void SetResume()
    {
        if (m_isPause)
        {
            m_isPause = false;
            if (m_rigidbody)
            {
                m_rigidbody.WakeUp();
                m_rigidbody.velocity = m_keepVelocity;
            }
            m_skeletonAnimation.timeScale = 1;
            if (m_audioListener != null)
            {
                m_audioListener.enabled = true;
            }
        }
    }

    // 在角色Idle状态下才能开启audioListener
    private void EnableAudioListener(bool enabled)
    {
        if (m_audioListener != null)
        {
            m_audioListener.enabled = enabled;
        }
    }

    /// <summary>
    /// Runs after each animation switch; when the meat death animation starts while dying, a circle
    /// collider's radius is halved, e.g. 0.4 becomes 0.2, and each such switch halves it again.
    /// </summary>
    private void OnAnimationSwich(string lastAnimation)
    {
        if(m_currentAnimation == DEATH_MEAT_ANIMATION && m_characterState == eCharacterState.STATE_DYING)
        {
            //被肉碾死的宽度修正
            var collider2 = m_collider as CircleCollider2D;
            if (collider2)
            {
                collider2.radius *= 0.5f;
            }
        }
    }

	/// <summary>
	/// Shortcut that requests an animation with default priority.
	/// </summary>
	public void SetAnimation(string anim, bool loop)
	{
		SetAnimation(eAnimationPriority.PRIORITY_DEFAULT, anim, loop);
	}

    /// <summary>
    /// Swaps a requested name for a variant: a dark AttachmentFire changes run, and a launched
    /// SkillEatFire changes float and fall; other names pass through unchanged.
    /// </summary>
    private void ModifyAnimation(ref string animationName)
    {

        if (animationName == RUN_ANIMATION)
        {
            var mod = GetComponent<AttachmentFire>();
            if (mod && mod.IsDark())
            {
                animationName = mod.GetRunAnimation();
            }
        }

        else if (animationName == FLOAT_ANIMATION)
        {
            SkillEatFire skill = GetComponent<SkillEatFire>();
            if (skill && skill.IsLaunch)
            {
                animationName = skill.FloatAnimation;
            }
        }

        else if (animationName == FALL_ANIMATION)
        {
            SkillEatFire skill = GetComponent<SkillEatFire>();
            if (skill && skill.IsLaunch)
            {
                animationName = skill.FallAnimation;
            }
        }
    }


    /// <summary>
    /// Plays on track 0 when the logical name differs and the priority is at least the current one,
    /// or whenever the skeleton's playing name differs from the request. Trace: a skill animation
    /// playing at PRIORITY_SKILL and a default request for "run" still plays, because the skeleton
    /// reports a different name.
    /// </summary>
    public void SetAnimation(eAnimationPriority index, string anim, bool loop)
    {

        if ((m_currentAnimation != anim && (int)index >= (int)m_currentAniPriority)   // switch animation
            || m_skeletonAnimation.AnimationName != anim)
        {
            m_currentAniPriority = index;

            // The old name is kept so OnAnimationSwich can see what was replaced;
            // m_currentAnimation gets the logical name before ModifyAnimation changes the local
            // copy.
            string lastAnimation = m_currentAnimation;
            m_currentAnimation = anim;
            ModifyAnimation(ref anim);

            m_skeletonAnimation.state.SetAnimation(0, anim, loop);

            OnAnimationSwich(lastAnimation);
        }
   
    }

    /// <summary>
    /// Queues the animation on track 0 after the current one, with the given delay, unless its
    /// logical name is already current; the priority argument is not read.
    /// </summary>
    public void AddAnimation(eAnimationPriority index, string anim, bool loop, float delay = 0)
    {
        if (m_currentAnimation != anim)
        {
            m_currentAnimation = anim;
            ModifyAnimation(ref anim);

            m_skeletonAnimation.state.AddAnimation(0, anim, loop, delay);
        }
    }

    // 清除优先级大于等于index的对应动画
    // 于是，如果当前正在执行的动画优先接大于index，将不被清除
    public void ClearAnimationPriority(eAnimationPriority index)
    {
        // Clears the track whose number is the priority value and drops the priority back to
        // default only when the current one is not above the given one.
        m_skeletonAnimation.state.ClearTrack((int)index);
        if (m_currentAniPriority <= index)
            m_currentAniPriority = eAnimationPriority.PRIORITY_DEFAULT;
    }

    public string GetCurrentAnimation()
    {
        return m_currentAnimation;
    }

    public bool IsDead()
    {
        if (m_characterState == eCharacterState.STATE_DYING)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True while dying or in god mode; ResetVelocity returns early in both.
    /// </summary>
    public bool IsNotControl()
    {
        if (m_characterState == eCharacterState.STATE_DYING ||
            m_characterState == eCharacterState.STATE_GOD)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Set while a gravity flip is being animated; Update counts the timer up to 0.1 s scaled by
    /// Time.timeScale, then ends the flip.
    /// </summary>
    private bool  _flagGravityReversed = false;
    private float _flipDelayTimer      = 0f;
    /// <summary>
    /// Ignored while a flip is under way. Negates gravity, applies the multiplier, stops the body
    /// and snaps rotation so Update's +180° turn ends upright or upside down. Trace: gravity 2
    /// becomes -2, rotation is reset to identity and Update turns it to 180°; the next call makes
    /// it 2, starts at -180° and ends at 0°.
    /// </summary>
    public void   ReverseGravity()
    {
        if(_flagGravityReversed==false)
        {
            m_rigidbody.gravityScale *= -1f;
            _flagGravityReversed      = true;
            m_rigidbody.gravityScale *= _GravityScaleMultipler;
            m_rigidbody.velocity = Vector2.zero;

            if (m_rigidbody.gravityScale > 0) {
                transform.rotation = Quaternion.AngleAxis(-180, Vector3.forward);
            } else {
                transform.rotation = Quaternion.identity;
            }

            _flipDelayTimer = 0;
        }
    }

    #endregion

    #region Command

    /// <summary>
    /// Target of the delayed Invoke in Jump.
    /// </summary>
    private void SetJump()
    {
        
        SetState(eCharacterState.STATE_JUMPING);
        
    }
    /// <summary>
    /// Ground jump from running, built-in double jump from jumping, or, when neither applies
    /// mid-air, a SkillAgainJump jump or a jump request cached for landing; dead characters ignore
    /// it.
    /// </summary>
    public void Jump()
    {
        if (IsDead()) { return; }

        if (m_jumpBehavior == null) {
            AddJumpBehavior();
        }


        if (m_characterState == eCharacterState.STATE_RUNNING ||
            ( m_isDoubleJumpAllowed &&
              m_characterState == eCharacterState.STATE_JUMPING &&
              !m_isDoubleJump))
        {
            // Vertical velocity is zeroed so every jump starts from the same height gain whatever
            // the current fall speed.
            m_rigidbody.velocity = new Vector2(m_rigidbody.velocity.x, 0);

            // Short particle burst half a unit above the character, destroyed after 0.2 s.
            GameObject vfxGain = Instantiate(Resources.Load("VFX/againjump")) as GameObject;
            if (vfxGain != null) {
                vfxGain.transform.position = transform.position + Vector3.up * 0.5f ;
                vfxGain.GetComponent<ParticleSystem>().Play();
                Destroy(vfxGain, 0.2f);
            }
			// Random.Range with int bounds excludes the maximum, so it returns 1 or 2 and each
			// double-jump animation is picked half the time.
			if (m_characterState == eCharacterState.STATE_JUMPING)
			{
                m_jumpBehavior.Jump(gameObject, m_againJumpForce);
                int value = UnityEngine.Random.Range(1, 3);
                if (value == 2) { SetAnimation(CACHE_JUMP_ANIMATION, false);}
                else
                {
                    SetAnimation(DOUBLE_JUMP_ANIMATION, false);
                }
				m_isDoubleJump = true;
                SingletonBehaviour<AudioManager>.Instance().Play(m_soundDoubleJump,transform);
			} else {
                // The impulse is applied now but the state becomes STATE_JUMPING 0.1 s later
                // through SetJump; until then the state stays running.
                m_jumpBehavior.Jump(gameObject, m_jumpForce);
                Invoke("SetJump", 0.1f);

                // 玩家汇报事件:胖次跳跃
                PlayerEventParam param;
                param = new PlayerEventParam();
                param.pe = RoDPlayerEvent.PE_CHAJUMP;

                Singleton<PlayerEventMgr>.Instance().SendEvent(param);

            }
            
            // 确认玩家发出跳跃命令(7-8 技能触发后解除)
            SkillJumpBonus jb = GetComponent<SkillJumpBonus>();
            // SkillJumpBonus is told of every successful first or double jump.
            if (jb) {
                jb.OnJump();
            }
        }
        else if(m_characterState == eCharacterState.STATE_JUMPING)
        {
            // A SkillAgainJump that still has jumps left gives an extra jump and ends the call.
            SkillAgainJump skill = GetComponent<SkillAgainJump>();
            if (skill != null &&
                skill.IsCanJump())
            {
                skill.AgainJump();
                SetAnimation(DOUBLE_JUMP_ANIMATION, false);
                return;
            }
			//************************地面预输入起跳指令**************************//
            //主要解决如下问题：曹器播放蓄力动画时一直站在地上无法跳起
			int layerfloor = 1 << LayerMask.NameToLayer("Floor");
            // The ray starts one unit above the pivot so it still hits the floor when the feet
            // touch it, and the distance is measured from the pivot; when the floor is closer than
            // m_closeFloorDistance the jump is cached and fired by OnCollisionEnter2D on landing.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + Vector3.up * 1.0f, -Vector2.up, Mathf.Infinity, layerfloor);
            if(hit.collider != null)
            {
                float dis = Mathf.Abs(hit.point.y - transform.position.y);
                if(dis < m_closeFloorDistance)
                {
                    m_cacheJumpCommand = true;
                }
            }
        }
    }

    /// <summary>
    /// Virtual; adds the sprint increment up to m_maxSpeed and restarts the hold timer, so speed
    /// stays up for m_SpeedReducingDelay seconds before FixedUpdate decays it.
    /// </summary>
    public virtual void Sprint()
    {
        if (IsDead()) { return; }

            m_speed += m_sprintAdditionSpeed;

            if (m_speed > m_maxSpeed)
                m_speed = m_maxSpeed;

            // 保持最小疾跑时间
            _speedReducingTimer = m_SpeedReducingDelay;

			// Sprint particles are parented one unit up and destroyed after 0.2 s.
			GameObject vfxObj = Instantiate(Resources.Load("VFX/ChaserSprint_small")) as GameObject;
            if (vfxObj != null) {
                vfxObj.transform.SetParent(transform);
                vfxObj.transform.localScale = Vector3.one;
                vfxObj.transform.localPosition = Vector3.up;
                vfxObj.GetComponent<ParticleSystem>().Play();
                Destroy(vfxObj, 0.2f);
            }
			
        
        GetComponent<AudioSource>().PlayOneShot(m_soundSprint);
    }

	/// <summary>
	/// Same as Sprint but capped by the caller's maxSpeed and with a different particle effect.
	/// </summary>
	public void Sprint(float maxSpeed)
	{
        if (IsDead()) { return; }
		m_speed += m_sprintAdditionSpeed;
		
		if( m_speed > maxSpeed )
			m_speed = maxSpeed;
			
		// 保持最小疾跑时间
        _speedReducingTimer = m_SpeedReducingDelay;
		
		GameObject vfxObj = Instantiate(Resources.Load("VFX/Dinosaur_firework")) as GameObject;
		if(vfxObj != null)
		{
            vfxObj.transform.SetParent(transform);
            vfxObj.transform.localScale = Vector3.one;
            vfxObj.transform.localPosition = Vector3.up;
			vfxObj.GetComponent<ParticleSystem>().Play();
			Destroy(vfxObj, 0.2f);
		}
			
        GetComponent<AudioSource>().PlayOneShot(m_soundSprint);
	}

    /// <summary>
    /// Virtual; starts a dive once until StopSwimDive, setting the skeleton directly on track 0 so
    /// priority and ModifyAnimation are skipped. FixedUpdate then drives the swimmer down.
    /// </summary>
    public virtual void SwimDive()
    {
        if (IsDead()) { return; }

        if (m_isSwimDiving == true)
            return;

        GetComponent<AudioSource>().PlayOneShot(m_soundSwim);
        m_isSwimDiving = true;
       
        m_currentAnimation = DIVE_ANIMATION;
        m_skeletonAnimation.state.SetAnimation(0, DIVE_ANIMATION, true);

        GameObject vfxObj = Instantiate(Resources.Load("VFX/vfx_swimdown")) as GameObject;
        if (vfxObj != null)
        {
            vfxObj.transform.position = transform.position + Vector3.left * 0.5f;
            vfxObj.GetComponent<ParticleSystem>().Play();
            Destroy(vfxObj, 2.2f);
        }

    }

    /// <summary>
    /// Ends a dive by zeroing vertical velocity and returning the skeleton directly to the swim
    /// loop.
    /// </summary>
    public void StopSwimDive()
    {
        if (m_isSwimDiving == true)
        {
            Vector3 velocity = m_rigidbody.velocity;
            velocity.y = 0;
            m_rigidbody.velocity = velocity;

            m_isSwimDiving = false;
            m_currentAnimation = DIVE_ANIMATION;
            m_skeletonAnimation.state.SetAnimation(0, SWIM_ANIMATION, true);
        }
    }

    /// <summary>
    /// Needs a fly behavior from AddFlyBehavior; enters flapping (repeat calls keep the state) and
    /// applies the flap force on every call, then notifies SkillFlapBonus and reports the flap
    /// event.
    /// </summary>
    public void Flap()
    {
        if (IsDead()) { return; }
        if (m_flyBehavior == null)
        {
            Debug.LogError("CharacterBase, Flap: FlyBehaviour is null!");
            return;
        }
        
        SetState(eCharacterState.STATE_FLAPPING);
        m_flyBehavior.Flap(gameObject, m_flapForce);

        // 确认玩家发出"扇翅膀"命令(7-17 技能触发后解除)
        SkillFlapBonus fb = GetComponent<SkillFlapBonus>();
        if (fb) {
            fb.OnFlap();
        }
        
        GetComponent<AudioSource>().PlayOneShot(m_soundFlap);

        // 玩家汇报事件:胖次扇翅膀
        PlayerEventParam param;
        param = new PlayerEventParam();
        param.pe = RoDPlayerEvent.PE_CHAFLAP;

        Singleton<PlayerEventMgr>.Instance().SendEvent(param);

    }

    #endregion

    #region Update
    /// <summary>
    /// Tilts the root bone toward -m_diveMaxAngle while diving and back toward 0 otherwise, at
    /// m_diveMaxAngle / m_diveTime degrees per second; since the check comes before the step, the
    /// last frame can pass the limit by one step.
    /// </summary>
    private void DiveAnimation()
    {
        if (m_characterState == eCharacterState.STATE_SWIMMING)
        {
            if (m_isSwimDiving)
            {
                if (m_rootBone.Rotation > -m_diveMaxAngle)
                {
                    m_rootBone.Rotation -= m_diveMaxAngle / m_diveTime * Time.deltaTime;
                }
            }
            else
            {
                if (m_rootBone.Rotation < 0)
                {
                    m_rootBone.Rotation += m_diveMaxAngle / m_diveTime * Time.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// While flapping, falling faster than m_dropSpeed tilts the body down toward -90° at 90°/s;
    /// rising lifts it back at 90 / 0.5 = 180°/s; between -3 and 0 the tilt is held.
    /// </summary>
    private void FlapAnimation()
    {
        if (m_characterState == eCharacterState.STATE_FLAPPING)
        {
            if (m_rigidbody.velocity.y < m_dropSpeed)
            {
                if (m_rootBone.Rotation > -m_dropMaxAangle)
                {
                    m_rootBone.Rotation -= m_dropMaxAangle / m_dropTime * Time.deltaTime;
                }
            }
            else if (m_rigidbody.velocity.y > 0)
            {
                if (m_rootBone.Rotation < 0)
                {
                    m_rootBone.Rotation += m_dropMaxAangle / m_dropLiftTime * Time.deltaTime;
                }
            }
        }
    }

    // 处理加速奔跑

    private void SprintAnimation()
    {
        // Above base speed the run switches once to the sprint animation and bursts any
        // AttachmentFire; at or below base speed it switches back and reverts the attachment.
        if (m_characterState == eCharacterState.STATE_RUNNING)
        {
            if ( m_speed > m_InitSpeed)
            {
                if (m_currentAnimation == RUN_ANIMATION)
                {
                    SetAnimation(SPRINT_ANIMATION, true);
                    var atfm = GetComponent<AttachmentFire>();
                    if ( atfm ) {
                        atfm.Burst();
                    }
                }

				// Playback speed grows with speed so that m_maxSpeed plays at 2×: with 8 and 15,
				// scaleRatio is 2 / 1.875 ≈ 1.067, giving ≈1.47 at speed 11 and 2.0 at 15.
				float scaleRatio = 2.0f / (m_maxSpeed / m_InitSpeed);
				m_skeletonAnimation.timeScale = scaleRatio * ( m_speed / m_InitSpeed );
                
                if (_speedReducingTimer > 0)
                {
                    _speedReducingTimer -= Time.deltaTime;
                }
                
            }
            else
            {
                if (m_currentAnimation == SPRINT_ANIMATION)
                {
					m_skeletonAnimation.timeScale = 1;
                    SetAnimation(RUN_ANIMATION, true);
                    var atfm = GetComponent<AttachmentFire>();
                    if ( atfm ) {
                        atfm.Revert();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Lowers skeleton alpha by the frame time, so a fully opaque burnt character disappears in
    /// about one second; alpha stops at 0.
    /// </summary>
    private void FadeOut()
    {
         if (m_skeletonAnimation && m_skeletonAnimation.skeleton.A > 0) {
            m_skeletonAnimation.skeleton.A -= Time.deltaTime;
            if (m_skeletonAnimation.skeleton.A < 0) {
                m_skeletonAnimation.skeleton.A = 0;
            }
        }
    }

    /// <summary>
    /// Pause handling runs first and the early return freezes every other per-frame update while
    /// the game is paused.
    /// </summary>
    void Update()
    {
        if( Helper.IsGamePaused() )
        {
            SetPause();
            return ;
        }
        else
        {
            SetResume();
        }

        // Ends the flip after 0.1 s scaled by Time.timeScale by mirroring x scale and removing the
        // gravity multiplier; before that it keeps rotating at 180° per 0.1 s so the whole turn is
        // about 180°.
        if (_flagGravityReversed)
        {
            _flipDelayTimer += Time.deltaTime;
            if (_flipDelayTimer > 0.1f * Time.timeScale)
            {
                // 修正Scale.x
                Vector3 lScale = transform.localScale;
                lScale.x *= -1;
                transform.localScale = lScale;

                _flipDelayTimer = 0f;
                _flagGravityReversed = false;
                m_rigidbody.gravityScale /= _GravityScaleMultipler;
            }
            else
            {
                // 继续翻转
                transform.Rotate(0f, 0f, (180f / (0.1f * Time.timeScale)) * Time.deltaTime);
            }
        }

        // A selected-out character is destroyed once it sinks to the main room's suck point, and
        // an object named "CapsuleBottom" plays its close animation; the return skips shadow and
        // animation updates.
        if (m_characterState == eCharacterState.STATE_SELECTOUT)
        {
            Vector3 suckPoint = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().GeSuckPoint();
            if (transform.position.y <= suckPoint.y)
            {
                Destroy(gameObject);
                GameObject obj = GameObject.Find("CapsuleBottom");
                if (obj != null) {
                    SkeletonAnimation skeletonAnimation = obj.GetComponent<SkeletonAnimation>();
                    if (skeletonAnimation != null) {
                        skeletonAnimation.state.SetAnimation(0, "capsule_close", false);
                    }
                }
            }
            return;
        }

        // Shadow and procedural bone rotations are refreshed every unpaused frame, dive and flap
        // acting only in their own states.
        RefreshShadow();
        DiveAnimation();
        FlapAnimation();
        SprintAnimation();
        // Only fire deaths fade the skeleton out.
        if (IsDead() && m_deathCause == eCharacterDeathCause.DEATH_CAUSE_FIRE) {
            FadeOut();
        }
    }
    #endregion

    #region FixedUpdate
    private void FixedUpdate()
    {
        // 防止复活闪角色
		if( pauseToLoadingRoom )
        {
			// While the room is loading the body is held still and nothing else runs this step.
			Vector2 velocity = m_rigidbody.velocity;
			velocity.x = 0;
			velocity.y = 0;
			m_rigidbody.velocity = velocity;
			return;
		}

        // 若玩家处于暂停或其他截止状态中
        if (m_isPause || 
            m_characterState == eCharacterState.STATE_DYING ||
            m_characterState == eCharacterState.STATE_IDLE ||
            m_characterState == eCharacterState.STATE_INIT ||
            m_characterState == eCharacterState.STATE_GOD )
            return;

        // Sprint speed decays only after the hold timer has gone below zero.
        if (m_speed > m_InitSpeed && _speedReducingTimer < 0)
        {
            m_speed = Mathf.MoveTowards(m_speed, m_InitSpeed, m_sprintReductionSpeed);
        }

        // Horizontal velocity is rewritten every step, so horizontal pushes from forces last only
        // until the next physics step; vertical velocity is kept except in the swim cases below.
        Vector3 velo = m_rigidbody.velocity;
        velo.x = m_speed * m_speedMultiplier;
		if (m_characterState == eCharacterState.STATE_SWIMMING)
		{
			if (m_isSwimDiving)
			{
                // Diving sets a fixed downward speed of SWIM_DIVE_FORCE × m_diveMultiplier, e.g.
                // -5 with a multiplier of 1.
                velo.y = -SWIM_DIVE_FORCE * m_diveMultiplier;
			}
            Vector3 position = gameObject.transform.position;
            // Above the surface upward speed is capped at 0.2 and gravity grows with height, e.g.
            // 0.5 above gives scale 1.0; below it gravity -1 pushes up, so the swimmer settles at
            // the surface.
            if (position.y > m_waterHeight)
            {
                if (velo.y > 0)
                {
                    velo.y = 0.2f;
                }

                SetGravityScale(2 * (position.y - m_waterHeight));
                
            }
            else
            {
                SetGravityScale(-1f);
            }

		}
        
        m_lastPositionX = transform.position.x;

        m_rigidbody.velocity = velo;
    }
    #endregion

    #region Event
    /// <summary>
    /// Every component on the object receives the trigger through an OnTriggerCall message, with no
    /// error when none handles it; an AnimTrigger while running plays the special run once and
    /// queues the run loop again.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other) {
        // Skills on the character that react to what it touches (improve coin, eat fish/killer, effect killer).
        gameObject.SendMessage("OnTriggerCall", other, SendMessageOptions.DontRequireReceiver);
        if (other.CompareTag("AnimTrigger"))
        {
            if (m_characterState == eCharacterState.STATE_RUNNING)
            {
                if (m_currentAnimation == RUN_ANIMATION)
                {
                    SetAnimation(RUN_SPECIAL, false);
                    AddAnimation(eAnimationPriority.PRIORITY_DEFAULT, RUN_ANIMATION, true, 0);
                }
                SingletonBehaviour<AudioManager>.Instance().Play(m_soundRunSpecial,transform);
            }
        }
    }


    /// <summary>
    /// A select-out character touching another Player turns off all its colliders and is pushed
    /// down so it drops out of the level; all other collision handling is skipped in that state.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
		if(m_characterState == eCharacterState.STATE_SELECTOUT)
		{
			if(other.gameObject.CompareTag("Player"))
			{
				Collider2D[] con = GetComponentsInChildren<Collider2D>();
				foreach(var i in con)
				{
					i.enabled = false;
				}
				Rigidbody2D rig = GetComponent<Rigidbody2D>();
	            if (rig != null)
	            {
	                rig.AddForce(Vector2.down * 1000);
	            }
			}
			
			return;
		}
		
        // Floor contact is detected by comparing the layer name.
        if (LayerMask.LayerToName(other.gameObject.layer).Equals("Floor"))  
        {
            // 不在死亡和游泳后的下沉阶段时发生各种和地面的碰撞逻辑。
            if (m_characterState != eCharacterState.STATE_DYING && 
                m_characterState != eCharacterState.STATE_RUNNING && 
                m_characterState != eCharacterState.STATE_REVIVE) {

                // Landing sound goes to the second source so the main source's clip is left alone.
                m_audio2.PlayOneShot(m_soundOnGround);

                if (OnEnterFloor != null)
                {
                    OnEnterFloor(this);
                }

                // The first landing from the intro state hands the camera to normal follow,
                // restores time scale 1 set lower by StartRun, and grants an unused god mode
                // instead of running, or otherwise applies the shield.
                if (m_characterState == eCharacterState.STATE_INIT)
                {
                    SingletonBehaviour<GameController>.Instance().NormalFollow();
                    Time.timeScale = 1.0f;
                    if(Skill_God != null && !Skill_God.IsUsed())
                    {
                        Skill_God.SetGodMode();
                        return;
                    }
                    else
                    {
                        SkillShield sh = GetComponent<SkillShield>();
                        if (sh != null)
                        {
                            sh.TakeEffect();
                        }
                    }
                }

                // Landing switches to running; SetState refuses this while dying or while a god
                // skill is still active.
                SetState(eCharacterState.STATE_RUNNING);

                // Jump runs while the state is running, so the cached request becomes a normal
                // ground jump; the flag is cleared after the call.
                if (m_cacheJumpCommand)
                {
                    Jump();
                    m_cacheJumpCommand = false;
                }

            }
        }
    }

    /// <summary>
    /// Repeats the dead-on-floor event on every physics step of contact.
    /// </summary>
    private void OnCollisionStay2D(Collision2D other)
    {
        if (IsDead())
        {
            if (other.gameObject.layer.Equals(LayerMask.NameToLayer("Floor")))
            {
                if(OnDeadOnFloor != null)
                {
                    OnDeadOnFloor(this);
                }
                
            }
        }
    }
    
    #endregion

    #region Shadow
    /// <summary>
    /// The shadow child's authored scale becomes the largest size RefreshShadow uses.
    /// </summary>
    private void CreateShadow()
    {
        m_shadow = transform.Find("character_shadow");
        if (m_shadow)
        {
            m_shadowInfo.m_shadowMaxScale = m_shadow.localScale;
        }
    }

    public void HideShadow()
    {
        m_shadow.gameObject.SetActive(false);
    }
    /// <summary>
    /// Result of the latest shadow raycast, kept as a field.
    /// </summary>
    RaycastHit2D hit;
    /// <summary>
    /// Places the active shadow where a downward ray from just above the pivot first hits Floor or
    /// Slime, then shrinks and fades it with height.
    /// </summary>
    private void RefreshShadow()
    {
        if (m_shadow && m_shadow.gameObject.activeInHierarchy)
        {
            int layerMask = (1 << LayerMask.NameToLayer("Floor")) | (1 << LayerMask.NameToLayer("Slime"));
            hit = Physics2D.Raycast(transform.position + Vector3.up * 0.1f, -Vector2.up, Mathf.Infinity, layerMask);
            if (hit.collider != null)
            {
                float dis = Mathf.Abs(hit.point.y - transform.position.y);
                m_shadow.position = hit.point;

                // Trace with max scale 1, factor 0.5 and 2.4: at 1.2 units up the scale is 1 − 0.5
                // × 1.2 / 2.4 = 0.75.
                m_shadowScale = m_shadowInfo.m_shadowMaxScale * (1 - (m_shadowInfo.m_scaleFactor * dis / m_shadowInfo.m_jumpMaxDistance));

                // The clamp replaces the whole vector with the max or min when any x or y
                // component passes it.
                if (m_shadowScale.x > m_shadowInfo.m_shadowMaxScale.x || m_shadowScale.y > m_shadowInfo.m_shadowMaxScale.y)
                {
                    m_shadowScale = m_shadowInfo.m_shadowMaxScale;
                }
                else if (m_shadowScale.x < m_shadowInfo.m_shadowMinScale.x || m_shadowScale.y < m_shadowInfo.m_shadowMinScale.y)
                {
                    m_shadowScale = m_shadowInfo.m_shadowMinScale;
                }
                m_shadow.localScale = m_shadowScale;
                var spriteRenders = m_shadow.GetComponents<SpriteRenderer>();
                for (int i = 0; i < spriteRenders.Length; i++) {
                    Color cur = spriteRenders[i].color;
                    // Shadow alpha follows the clamped x scale, so the 0.75 shadow above is drawn
                    // 75 percent opaque.
                    cur.a = Mathf.Clamp01(m_shadowScale.x);
                    spriteRenders[i].color = cur;
                }
            }
            else
            {
                // With no ground below, the shadow is moved to world (0, -10, 0) out of view.
                m_shadow.position = Vector3.down * 10; //随便移动到地面下一坨，看不见
            }
        }
    }
    #endregion

    /// <summary>
    /// Multiplies the horizontal speed FixedUpdate applies; the run state resets it to 1.
    /// </summary>
    public void ChangeSpeed(float givenMultiplier)
    {
        m_speedMultiplier = givenMultiplier;
    }

    #region Die

    /// <summary>
    /// Disabling the collider lets the body fall through the level; zeroing vertical velocity first
    /// makes the impulse m_jumpForce × mass raise it at exactly m_jumpForce units per second.
    /// </summary>
    private void DeathBehavior()
    {

        m_collider.enabled = false;
        m_rigidbody.velocity = new Vector2(m_rigidbody.velocity.x, 0);
        m_rigidbody.AddForce(Vector2.up * m_jumpForce * m_rigidbody.mass, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Freezes the body where it died: collider off, kinematic, velocity and speed multiplier zero.
    /// </summary>
    private void OnDeathPoo()
    {
        SetAnimation(DEATH_ANIMATION, true);
        m_collider.enabled = false;
        m_rigidbody.isKinematic = true;
        m_rigidbody.velocity = Vector2.zero;
        ChangeSpeed(0.0f);
    }

    /// <summary>
    /// Spine event handler registered in RefreshSkin; on a "cut" event the cut effect is parented
    /// to the character, keeps its prefab rotation and is removed after 0.5 s.
    /// </summary>
    private void CutEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        if (e.Data.Name.Equals("cut") && m_vfxCut != null) {
            GameObject obj = GameObject.Instantiate<GameObject>(m_vfxCut);
            if (obj != null) {
                Quaternion keptRotation = obj.transform.rotation;
                obj.transform.SetParent(transform);
                obj.transform.rotation = keptRotation;
                obj.transform.position = gameObject.transform.position;
                obj.transform.localScale = Vector3.one;
                Destroy(obj, 0.5f);
            }
        }
    }

    // 死亡
    public virtual void Die(Killer deathKiller, Transform pos = null) {
		// Ignored while the game controller makes the character invincible or when it is already
		// dying.
		if (SingletonBehaviour<GameController>.Instance().IsCharacterInvincible == true)
			return;

        if (m_characterState == eCharacterState.STATE_DYING)
            return;

        // Recorded before any branch below moves or hides the body.
        m_diedPosition = transform.position;

        // A SkillBirthKid takes the place of the whole death; nothing below runs.
        SkillBirthKid bk = GetComponent<SkillBirthKid>();
        if (bk != null) {
            bk.BirthKid();
            return;
        }

        // The controller starts the dying effect and is told of the death before the state becomes
        // STATE_DYING.
        eCharacterDeathCause deathCause = deathKiller.DeathCause;

        SingletonBehaviour<GameController>.Instance().StartCharacterDyingEffect(deathCause,pos);
        SingletonBehaviour<GameController>.Instance().OnCharacterDead();


        SetState(eCharacterState.STATE_DYING);

        // Stored for the fire fade in Update and the ghost check in FinishDying.
        m_deathCause = deathCause;

        // Jelly deaths also report an event carrying the character id.
        if (deathCause == eCharacterDeathCause.DEATH_CAUSE_JELLY)
        {
            //汇报事件(扭蛋外形玩家, 毒液死亡)
            PlayerEventParam param;
            param = new PlayerEventParam();
            param.pe = RoDPlayerEvent.PE_DEATHBYJELLY;
            param.chaid = GetCharacterID();
            Singleton<PlayerEventMgr>.Instance().SendEvent(param);
        }

        // 玩家汇报事件:出口逃生
        PlayerEventParam param2;
        // Sent for every death that reaches this point, followed by the death event.
        param2 = new PlayerEventParam();
        param2.pe = RoDPlayerEvent.PE_ESCAPE;

        Singleton<PlayerEventMgr>.Instance().SendEvent(param2);




        // 玩家汇报事件:死亡
        PlayerEventParam param1;
        param1 = new PlayerEventParam();
        param1.pe = RoDPlayerEvent.PE_DIE;

        Singleton<PlayerEventMgr>.Instance().SendEvent(param1);

        // 玩家死亡处理
        if ( deathCause == eCharacterDeathCause.DEATH_CAUSE_GIANT)
        {
            // Giant deaths leave the body hanging in place with no gravity or collider.
            m_rigidbody.gravityScale = 0.0f;
            m_collider.enabled = false;
        }
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_ELECTRICITY)
        {
            // Looping shock animation plus a particle effect removed after its duration; the body
            // stops in place.
            SetAnimation(ELECTRICITY_DEATH_ANIMATION, true);
            GameObject vfxObj = Instantiate(Resources.Load("VFX/SwimmingDeath_mian")) as GameObject;
            if (vfxObj != null) {
                vfxObj.transform.position = gameObject.transform.position;
                vfxObj.GetComponent<Renderer>().sortingLayerName = "FGVFX";
                vfxObj.GetComponent<ParticleSystem>().Play();
                Destroy(vfxObj, vfxObj.GetComponent<ParticleSystem>().duration);
            }
            m_collider.enabled = false;
            m_rigidbody.isKinematic = true;
        }
		else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_LASER)
		{
			// The cut animation plays once and the body hops up and falls through the level.
			SetAnimation(CUT_DEATH_ANIMATION, false);
			DeathBehavior();
		}
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_CHASER)
        {
            // The chaser death hides the whole object.
            m_collider.enabled = false;
            m_rigidbody.isKinematic = true;
            gameObject.SetActive(false);
        }
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_SLIME)
        {
			// Slime death freezes the body and puts out any AttachmentFire.
			SetAnimation(SLIME_DEATH_ANIMATION, false);
            m_rigidbody.isKinematic = true;
            var atfm = GetComponent<AttachmentFire>();
            if ( atfm ) {
                atfm.PutOut();
            }
		}
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_DUST)
        {
            // If gravity was reversed, it is made positive so the body falls down.
            SetAnimation(SLIME_DEATH_ANIMATION, true);
            if (m_rigidbody.gravityScale < 0)
            {
                m_rigidbody.gravityScale *= -1f;
            }
        }
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_FIRE)
        {
            // Tinting the skeleton black, removing the umbrella and placing ash particles on each
            // bone transform under the SkeletonUtility root; Update then fades the skeleton out.
            m_skeletonAnimation.skeleton.R = 0;
            m_skeletonAnimation.skeleton.G = 0;
            m_skeletonAnimation.skeleton.B = 0;

            m_collider.enabled = false;
            m_rigidbody.isKinematic = true;
            if (m_umbrella != null)
            {
                Destroy(m_umbrella.gameObject);
                m_umbrella = null;
            }

            // Every transform under the bone root, the root included, receives its own ash effect.
            SkeletonUtility sku = GetComponent<SkeletonUtility>();
            if (sku && sku.boneRoot) {
                var trans = sku.boneRoot.GetComponentsInChildren<Transform>();
                foreach (var tr in trans) {
                    if (tr) {
                        var obj = TriggerToAddVFXR.CreateAndPlayVFX("VFX/fireball_ashes", false, 1);
                        if (obj) {
                            obj.transform.parent = tr;
                            obj.transform.localPosition = Vector2.zero;
                        }
                    }
                }
            }
            
            GetComponent<AudioSource>().PlayOneShot(m_soundBurnt);
        }
		else if(deathCause == eCharacterDeathCause.DEATH_CAUSE_FEAR)
		{
			// Looping death animation with the body frozen in place.
			SetAnimation(DEATH_ANIMATION, true);
			m_collider.enabled = false;
            m_rigidbody.isKinematic = true;
		}
		else if(deathCause == eCharacterDeathCause.DEATH_CAUSE_BEE || deathCause == eCharacterDeathCause.DEATH_CAUSE_OCTOPUS)
		{
			// Every child collider is disabled, not just the tagged one.
			SetAnimation(DEATH_ANIMATION, true);
			Collider2D[] list = GetComponentsInChildren<Collider2D>();
			foreach (var i in list)
			{
				i.enabled = false;
			}
			m_rigidbody.isKinematic = true;
		}
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_SMASH)
        {
            // The body is made dynamic and stopped, leaving it to gravity.
            m_rigidbody.isKinematic = false;
            m_rigidbody.velocity = Vector2.zero;
        }
        else if (deathCause == eCharacterDeathCause.DEATH_CAUSE_ZIPLINE)
        {
            // Forces the hook attached above to release, updates the zipline room and plays the
            // hit sound, only when a ZiplineHook is found among the parents.
            var hook = GetComponentInParent<ZiplineHook>();
            if (hook)
            {
                hook.Unlock(true);// forceUnlock
                ZiplineTourRoom.SetStateOnZiplineDeath(this);
                SingletonBehaviour<AudioManager>.Instance().Play(m_soundHitOtherCharacter, transform.position);
            }
        }

        // These three causes use the freeze-in-place handling.
        if (deathCause == eCharacterDeathCause.DEATH_CAUSE_POO ||
            deathCause == eCharacterDeathCause.DEATH_CAUSE_JELLY ||
            deathCause == eCharacterDeathCause.DEATH_CAUSE_MUCUS)
        {
            OnDeathPoo();
        }

        // Painting deaths freeze in place and also put out any AttachmentFire.
        if(deathCause == eCharacterDeathCause.DEATH_CAUSE_PAINTING)
        {
            OnDeathPoo();
            var _at = GetComponent<AttachmentFire>();
            if (_at)
            {
                _at.PutOut();
            }
        }

        // Default and crocodile deaths use the hop with a blood effect parented to the active
        // room, so the effect stays with the room rather than the hopping body.
        if (deathCause == eCharacterDeathCause.DEATH_CAUSE_DEFAULT || deathCause == eCharacterDeathCause.DEATH_CAUSE_CROCODILE)
        {
            SetAnimation(DEATH_ANIMATION, true);
            DeathBehavior();
            GameObject vfxTrail = Instantiate<GameObject>(m_vfxBloodPrefab);
            GameController gc = SingletonBehaviour<GameController>.Instance();
            if (gc != null)
            {
                Room room = gc.GetActiveRoom();
                if (room != null)
                {
                    vfxTrail.transform.parent = room.transform;
                }
            }
            vfxTrail.transform.position = gameObject.transform.position;
            vfxTrail.GetComponent<Renderer>().sortingLayerName = "FGVFX";
            vfxTrail.GetComponent<ParticleSystem>().Play();
        }

        // An unused SkillRevive revives the character, unless the controller has a tutorial revive
        // pending; otherwise FinishDying runs two seconds later and the gift drop and regen skills
        // react now.
        SkillRevive skill = GetComponent<SkillRevive>();
        if (skill != null && !skill.IsUsed && !Helper.GetGameController().HasTutorialRevive())
        {
            skill.Revive();
        }
        else
        {
            Invoke("FinishDying", 2);
            // 掉落临终礼包
            SkillDropGift sdg = GetComponent<SkillDropGift>();
            if (sdg)
            {
                sdg.DropObject();
            }

            SkillFreeRegen sfr = GetComponent<SkillFreeRegen>();
            if (sfr != null) {
                sfr.OnDie();
            }
        }
    }

    private void SetInvisible()
    {
        gameObject.SetActive(false);
    }

    #endregion

	/// <summary>
	/// The impulse of 15 × mass adds 15 units/s of rightward speed; the slowed time scale is
	/// restored on the first floor landing from STATE_INIT.
	/// </summary>
	public void StartRun()
	{
		m_rigidbody.AddForce(Vector2.right * 15 * m_rigidbody.mass , ForceMode2D.Impulse);
		Time.timeScale = 0.8f;
	}

    /// <summary>
    /// Ignored while already swimming. The force pushes against the fall in proportion to its
    /// speed, the splash appears at the surface offset by (1, 0.5), and an effective SkillBoat
    /// takes over with god mode instead of swimming.
    /// </summary>
    public void DropInWater(float givenHeight, float diveMultiplier = 1f)
    {
        if (m_characterState != eCharacterState.STATE_SWIMMING)
        {
            m_diveMultiplier = diveMultiplier;

            m_waterHeight = givenHeight;

            m_rigidbody.AddForce(Vector2.up * DROP_IN_WATER_FORCE * (m_rigidbody.velocity.y * -1) );
            m_audio2.PlayOneShot(m_soundEnterWater);

            GameObject vfx = Instantiate<GameObject>(m_vfxDropInWater);
            if (vfx != null)
            {
                Vector3 position = gameObject.transform.position;
                position.y = givenHeight;
                vfx.transform.position = position + new Vector3(1, 0.5f, 0);
                vfx.GetComponent<Renderer>().sortingLayerName = "FGVFX";
                vfx.GetComponent<ParticleSystem>().Play();
                Destroy(vfx, vfx.GetComponent<ParticleSystem>().duration);

            }

            SkillBoat sBoat = GetComponent<SkillBoat>();
            if (sBoat != null && sBoat.IsEffective())
            {
                sBoat.SetGodMode();
            }
            else
            {
                SetState(eCharacterState.STATE_SWIMMING);

                SkillEatFish sf = GetComponent<SkillEatFish>();
                if (sf != null)
                {
                    sf.StartActive();
                }

                var att = GetComponent<AttachmentFire>();
                if ( att ) {
                    att.PutOut();
                }
            }
            
        }
    }

    /// <summary>
    /// Ends an active boat god mode, and when swimming ends the fish skill and dive and pushes the
    /// body up with GET_OUT_OF_WATER_FORCE; the final switch to running happens in either case and
    /// SetState may refuse it.
    /// </summary>
    public void GetOutOfWater()
    {

        if (m_characterState == eCharacterState.STATE_GOD)
        {
            SkillBoat sBoat = GetComponent<SkillBoat>();
            if (sBoat != null && sBoat.IsGod())
            {
                sBoat.EndEffect();
            }
        }

        if (m_characterState == eCharacterState.STATE_SWIMMING)
        {
            SkillEatFish sf = GetComponent<SkillEatFish>();
            if (sf != null)
            {
                sf.EndActive();
            }
			StopSwimDive();

            m_rigidbody.AddForce(Vector2.up * GET_OUT_OF_WATER_FORCE );
            m_audio2.PlayOneShot(m_soundOutOfWater);
            GameObject vfx = Instantiate(Resources.Load("VFX/jumps_out_of_water")) as GameObject;
            if (vfx != null)
            {
                vfx.transform.position = gameObject.transform.position;
                vfx.GetComponent<Renderer>().sortingLayerName = "FGVFX";
                vfx.GetComponent<ParticleSystem>().Play();
                Destroy(vfx, vfx.GetComponent<ParticleSystem>().duration);
            }
        }

        SetState(eCharacterState.STATE_RUNNING);
    }

    /// <summary>
    /// Enters running before stopping the dive, then plays the exit sound and splash and ends the
    /// fish skill.
    /// </summary>
    public void GetOutOfTank()
    {
        SetState(eCharacterState.STATE_RUNNING);
        StopSwimDive();
        m_audio2.clip = m_soundOutOfWater;
        m_audio2.Play();
        GameObject vfx = Instantiate(Resources.Load("VFX/jumps_out_of_water")) as GameObject;
        if (vfx != null)
        {
            vfx.transform.position = gameObject.transform.position;
            vfx.GetComponent<Renderer>().sortingLayerName = "FGVFX";
            vfx.GetComponent<ParticleSystem>().Play();
            Destroy(vfx, vfx.GetComponent<ParticleSystem>().duration);
        }

        SkillEatFish sf = GetComponent<SkillEatFish>();
        if (sf != null)
        {
            sf.EndActive();
        }
    }


	/// <summary>
	/// Sets the rigidbody's gravity scale directly.
	/// </summary>
	public void SetGravityScale(float givenGravityScale)
	{
		m_rigidbody.gravityScale = givenGravityScale;
	}

    /// <summary>
    /// Invoked two seconds after Die. A Skill72ChangeFake hands back the original id so the
    /// cooldown applies to it; an ItemOneRevive, searched among inactive children too, revives
    /// instead and skips the game over.
    /// </summary>
    public void FinishDying()
    {
        Skill72ChangeFake skill = GetComponent<Skill72ChangeFake>();
        if (skill)
        {
            skill.OnDie();
            m_characterIndex = skill.GetOriginalID();
        }


		ItemOneRevive[] item = GetComponentsInChildren<ItemOneRevive>(true);
		if (item.Length > 0)
		{
			item[0].Revive();
			return;
		}
		
        Singleton<CharacterManager>.Instance().ColdDown(m_characterIndex);

        SingletonBehaviour<GameController>.Instance().GameOver();

        // Ghost deaths keep the body dynamic; other causes freeze it after the game over.
        if (m_rigidbody && m_deathCause != eCharacterDeathCause.DEATH_CAUSE_GHOST )
        {
            m_rigidbody.isKinematic = true;
        }

        // The failed level is reported with the active room's id.
        int roomID = SingletonBehaviour<GameController>.Instance().GetActiveRoom().GetRoomID();
        StatisticsAnalytics.FailLevel(roomID);
    }

    /// <summary>
    /// Reports the coin event with its value and room, then plays the coin sound with a pitch that
    /// rises for quick pickups.
    /// </summary>
    public void GetCoin(int givenValue)
    {
        // 玩家汇报事件:获得奖励
        PlayerEventParam param;
        param = new PlayerEventParam();
        param.pe = RoDPlayerEvent.PE_COIN;
        param.paramN = givenValue;

        // 更新关卡id
        Room room = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
        if (room != null)
        {
            param.roomid = room.GetRoomID();
        }

        Singleton<PlayerEventMgr>.Instance().SendEvent(param);

        // Pickups less than 0.5 s apart in fixed time step the pitch: the second coin uses 1.059
        // and the eighth 1.494, after which the pitch stays there; a longer gap resets to pitch 1
        // and count 0.
        float gap = Time.fixedTime - m_lastpickingtime;
        if(gap < 0.5f)
        {
            if(m_nPicksInSequence < 7)
            {
                float sd = m_coinPitch[m_nPicksInSequence];
                m_audioPick.pitch = sd;
            }
            m_nPicksInSequence++;
        }

        else
        {
            m_audioPick.pitch = 1.0f;
            m_nPicksInSequence = 0;
        }
        
        m_audioPick.clip = m_soundCoins;
        m_audioPick.Play();

        m_lastpickingtime = Time.fixedTime;

    }

	public void StopJump()
	{
		
	}

    /// <summary>
    /// Must be called before Flap can work.
    /// </summary>
    public void AddFlyBehavior(Characters.FlyBehavior flyBehavior)
    {
        m_flyBehavior = flyBehavior;
    }

    /// <summary>
    /// Lets the current fly behavior drop its prop and clears it.
    /// </summary>
    public void StopFly()
    {
        if (m_flyBehavior != null)
        {
            m_flyBehavior.DropProp();
            m_flyBehavior = null;
        }

    }

    /// <summary>
    /// Replaces any jump behavior with a new JumpBase.
    /// </summary>
    public void AddJumpBehavior()
    {
        m_jumpBehavior = new Characters.JumpBase();
    }

	public void AttachUmbrella(Umbrella umbrella)
	{
		m_umbrella = umbrella;
	}
	
	/// <summary>
	/// Opens the umbrella and stores the speed before entering STATE_FALL, whose setup reads
	/// m_fallSpeed.
	/// </summary>
	public void StartFall(float fallSpeed)
	{
		if (m_umbrella != null)
		{
			m_umbrella.Open();
		}
        m_fallSpeed = fallSpeed;
		SetState(eCharacterState.STATE_FALL);
	}

    /// <summary>
    /// Scales the current velocity by the ratio, closes the umbrella and plays the fall animation,
    /// which a launched SkillEatFire can replace.
    /// </summary>
    public void SprintFall(float ratio)
    {
        Vector2 velocity = m_rigidbody.velocity;
        velocity *= ratio;
        m_rigidbody.velocity = velocity;
        if (m_umbrella != null)
        {
            m_umbrella.Close();
        }
        SetAnimation(FALL_ANIMATION, true);
        
    }
    
    /// <summary>
    /// Goes back to the constant fall speed with the umbrella open.
    /// </summary>
    public void SlowFall()
    {
		m_rigidbody.velocity = -Vector2.up * m_fallSpeed;
		if (m_umbrella != null)
		{
			m_umbrella.Open();
		}
        SetAnimation(FLOAT_ANIMATION, true);
	}

	/// <summary>
	/// The umbrella is detached, destroyed one second later and gravity restored to 2.
	/// </summary>
	public void DetachUmbrella()
	{
		if(m_umbrella != null)
		{
			m_umbrella.Detach();
			Destroy(m_umbrella.gameObject, 1);
			m_umbrella = null;
		}

        SetGravityScale(2);
    }

    /// <summary>
    /// Bone coordinates are skeleton-relative, so TransformPoint turns them into world space; the
    /// object's position is returned when no "hat" bone exists.
    /// </summary>
    public Vector2 GetHatPosition()
    {
        Bone hat = m_skeletonAnimation.skeleton.FindBone("hat");
        if (hat != null)
        {
            return transform.TransformPoint(new Vector2(hat.WorldX, hat.WorldY));
        }
        return transform.position;
    }

    /// <summary>
    /// Returns the first active descendant, or the object itself, whose name matches exactly, or
    /// null.
    /// </summary>
    public Transform GetBone(string name)
    {
        Transform[] boneList = GetComponentsInChildren<Transform>();
        for (int i = 0; i < boneList.Length; i++)
        {
            if (boneList[i].gameObject.name.Equals(name))
            {
                return boneList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the root bone as the foot position, falling back to the transform when the skeleton or
    /// bone is absent.
    /// </summary>
    public Vector2 GetFootDownPosition()
    {
        if (m_skeletonAnimation != null &&
            m_skeletonAnimation.skeleton != null)
        {
            Bone footDownMark = m_skeletonAnimation.skeleton.FindBone("root");
            if (footDownMark != null)
            {
                return transform.TransformPoint(new Vector2(footDownMark.WorldX, footDownMark.WorldY));
            }
        }
        return transform.position;
    }

    #region Init
    /// <summary>
    /// Sets the id and applies the skin selected in CharacterManager when its info exists.
    /// </summary>
    public void InitCharacter(int index) 
	{
		m_characterIndex = index;
        CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetCharacterInfo(m_characterIndex);
        if (info != null)
        {
            RefreshSkin(info.SelectedSkinIndex);
        }
    }

    /// <summary>
    /// Logs an error and returns -1 for ids of 0 or less.
    /// </summary>
    public int GetCharacterID()
    {
        if (m_characterIndex <= 0)
        {
            Debug.LogError("Character ID is Miss!");
            return -1;
        }
        return m_characterIndex;
    }

    /// <summary>
    /// Returns an empty string when CharacterManager has no info for the id.
    /// </summary>
    public string GetCharName()
    {
        CharacterManager.CharacterInfo info = 
            Singleton<CharacterManager>.Instance().GetCharacterInfo(m_characterIndex);
        return info == null ? string.Empty : info.GetCharName();
    }

    /// <summary>
    /// After TransformSkins replaces the skin, the cut, light-up and completion handlers are
    /// subscribed and jumpdown→run and run_special→run get zero mix so those switches snap.
    /// </summary>
    public void RefreshSkin(int index)
    {
        TransformSkins t = GetComponent<TransformSkins>();
        if (t != null && t.ReplaceSkin(index))
        {
            m_skeletonAnimation.state.Event += CutEvent;
            var att = GetComponent<AttachmentFire>();
            if ( att ) {
                m_skeletonAnimation.state.Event += att.LightUpEvent;
            }
            m_skeletonAnimation.state.Complete += OnComplete;

            m_skeletonAnimation.state.Data.SetMix(JUMP_DOWN_ANIMATION, RUN_ANIMATION, 0);
            m_skeletonAnimation.state.Data.SetMix(RUN_SPECIAL, RUN_ANIMATION, 0);
        }

    }

    /// <summary>
    /// Collapses every bone except the named one by setting its x scale to 0; the named bone stops
    /// inheriting scale so it stays visible even when its parents collapse.
    /// </summary>
    public void ShowBone(string boneName)
    {
        for (int i = 0, n = m_skeletonAnimation.skeleton.bones.Count; i < n; i++)
        {
            Bone thisBone = m_skeletonAnimation.skeleton.bones.Items[i];
            if (thisBone.data.name.Equals(boneName))
            {
                thisBone.Data.InheritScale = false;
            }
            else
                thisBone.ScaleX = 0;
        }
    }

    /// <summary>
    /// Does nothing when there is no shadow child.
    /// </summary>
    public void ShowShadow(bool show = true)
    {
        if (m_shadow)
            m_shadow.gameObject.SetActive(show);
    }

    #endregion

    /// <summary>
    /// Returns null when the manager or the character's info is missing.
    /// </summary>
    public CharacterManager.CharacterSkill.SkillLevel GetSkillLevelInfo()
    {
        CharacterManager cm = Helper.GetCharacterManager();
        if (cm != null)
        {
            CharacterManager.CharacterInfo cinfo = cm.GetCharacterInfo(m_characterIndex);
            if (cinfo != null)
            {
                return cm.GetSkillLevelInfo(cinfo.m_skillID, cinfo.SkillLevel);
            }
        }
        return null;
    }
    #region SpecialCommand
    /// <summary>
    /// Drops the body under gravity 2, destroys the object after 1.5 s and plays the fall-after-hit
    /// sound.
    /// </summary>
    private void OnDeathDrop()
    {
        SetGravityScale(2);
        m_rigidbody.isKinematic = false;
        Destroy(gameObject, 1.5f);
        SingletonBehaviour<AudioManager>.Instance().Play(m_soundFallAfterHitOther,transform);
    }

    /// <summary>
    /// Order matters: STATE_FALL's setup zeroes m_speed, so the thrown x velocity is applied after
    /// StartFall; the y value becomes the downward fall speed.
    /// </summary>
    public void Thrown(Vector2 velocity)
    {
        StartFall(velocity.y);
        m_speed = velocity.x;
    }

	/// <summary>
	/// Lets a child Vacuum drop onto the floor when one exists.
	/// </summary>
	public void DropVacuum()
	{
		Vacuum vacuum = GetComponentInChildren<Vacuum>();
		if (vacuum)
		{
			vacuum.DropOnTheFloor();
		}
	}
    #endregion

    // 重置速度
    public void ResetVelocity()
    {
        // Skipped while dying or in god mode; clamps only the rigidbody's x velocity to the base
        // speed, leaving m_speed, which FixedUpdate applies again on the next step.
        if (IsNotControl())
            return;

        if (m_rigidbody.velocity.x > m_InitSpeed)
        {
            Vector2 vel = m_rigidbody.velocity;
            vel.x = m_InitSpeed;
            m_rigidbody.velocity = vel;
        }
    }

	//on coin
	public void ShowComboScore()
	{
        // The label is looked up from the UIInfo screen once and hidden until the first combo
        // shows it.
        if (m_showScore == null) {
            UIManager ui = Helper.GetUIManager();
            if (ui != null) {
                GameObject obj = ui.FindUI("UIInfo");
                if (obj != null) {
                    UIInfo info = obj.GetComponent<UIInfo>();
                    if (info != null) {
                        m_showScore = info.m_comboGetCoin;
                        m_showScore.gameObject.SetActive(false);
                    }
                }
            }
        }
        
        if (m_showScore)
        {
			// 万一渐隐渐出
            m_comboTimes++;
            // Each call adds one to the combo, so the third call shows "+30".
            string strscore = "+" + (10 * m_comboTimes);
            m_showScore.ShowText(strscore,m_render,m_comboTimes);
        }
    }

    /// <summary>
    /// Virtual; passes the room to the first god component that has been used, SkillGodMode before
    /// GodModeBase.
    /// </summary>
    public virtual void OnEnterRoom(RoomBase room)
    {
        if (Skill_God != null && Skill_God.IsUsed())
        {
            Skill_God.OnEnterRoom(room);
            return;
        }

        if (Skill_GodBase != null && Skill_GodBase.IsUsed())
        {
            Skill_GodBase.OnEnterRoom(room);
            return;
        }
    }

    /// <summary>
    /// Virtual; SkillGodMode gets the door pass when used, GodModeBase only while its god mode is
    /// on.
    /// </summary>
    public virtual void OnPassDoor()
    {
        if (Skill_God != null && Skill_God.IsUsed())
        {
            Skill_God.OnPassDoor();
            return;
        }

        if (Skill_GodBase != null && Skill_GodBase.IsGod())
        {
            Skill_GodBase.OnPassDoor();
            return;
        }
    }

}
