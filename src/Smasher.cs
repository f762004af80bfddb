/*
 * Drives one crushing arm that slides sideways through Moving2D, waits a random time, warns, then
 * stretches a scaled part downward until its bottom marker reaches a target height, and shrinks
 * back before moving again. Every state change goes through SetState and OnStateWillChange, which
 * toggle the sight, VFX, shadow, animators and sounds, then store the new state last. Two smashers
 * are paired through m_otherOne: when their bodies overlap, both are pushed toward their own side,
 * and one waits instead of entering WARNING or MOVING while the overlapping other is already in
 * that state. Update does nothing until Init leaves UNDEFINED.
 */
using UnityEngine;

public class Smasher : MonoBehaviour {


	[SerializeField] private Transform  m_smash;
	[SerializeField] private Moving2D   m_moving;

	[SerializeField] private Transform m_smashScale;
	[SerializeField] private Transform m_smashDown;
	
	/// <summary>
	/// Added to the stretch's scale.y each frame in Smash, so the arm grows by this many units per
	/// second.
	/// </summary>
	[SerializeField] private float     m_speedSmash;  // Y+
	/// <summary>
	/// Retract adds this value rather than subtracting it, so the arm shrinks only when it is
	/// negative, as the Y- note says.
	/// </summary>
	[SerializeField] private float     m_speedRetract;// Y-

	[SerializeField] private MinMax m_periodMove; // time length to stay 

	/// <summary>
	/// Seconds left before the next warning. It is re-rolled from m_periodMove on each entry to
	/// MOVING and counted down in Moving.
	/// </summary>
	private float m_currentTimeMove;

	private eState m_state = eState.UNDEFINED;	
	
	public enum eState{
		UNDEFINED,
		MOVING_P,	// for moving away in the first time
		MOVING,
		WARNING,
		SMASH,
		RETRACT,
	}
	
	/// <summary>
	/// m_posBottom is the tip whose world height is compared with m_targetPosBottom. SetLevel may
	/// replace it with a Killer's transform.
	/// </summary>
	[SerializeField] private Transform m_posBottom;
	[SerializeField] private Transform m_targetPosBottom;
	[SerializeField] private float 	   m_smashWidth;

	public float SmashWidth{
		get{
			return m_smashWidth;
		}
	}
	
	[SerializeField] private float m_periodWarning;
	
	[SerializeField] private Transform m_sight;
	[SerializeField] private Transform m_sightVFX;

	private eDifficulty m_currentDiff;
	
	/// <summary>
	/// Shows only the fist object that matches the difficulty. The stored difficulty also decides
	/// in OnStateWillChange whether the HARD up/down VFX are toggled.
	/// </summary>
	public void SetLevel(eDifficulty level){
		m_currentDiff = level;
		if (m_fistL1)
			m_fistL1.SetActive(level == eDifficulty.EASY);
		if (m_fistL2)
			m_fistL2.SetActive(level == eDifficulty.MEDIUM);
		if (m_fistL3)
			m_fistL3.SetActive(level == eDifficulty.HARD);
		// GetComponentInChildren skips inactive objects by default, so this lookup must come after
		// the fist toggles above to see the newly enabled fist and not the disabled ones.
		var killer = GetComponentInChildren<Killer>();     
		if (killer != null && killer.transform != m_posBottom)
		{
			m_posBottom = killer.transform;
		}
	}

	/// <summary>
	/// Clamps the requested local position into Moving2D's X and Y ranges before placing the arm.
	/// Example: with RangeX 0 to 4, an x of 6 becomes 4. It then aims the sight at the new target
	/// and clears the crying and shaking visuals.
	/// </summary>
	public void SetSmashLocalPosition(Vector2 localPosition, Transform  targetPosBottom){
		
		localPosition.x = m_moving.RangeX.Clamp(localPosition.x);
		
		localPosition.y = m_moving.RangeY.Clamp(localPosition.y);
		
		m_smash.localPosition = localPosition;
		
		m_targetPosBottom = targetPosBottom;
		UpdateSightPoint();
		StopAfraid();
		if (m_sightVFX)
			m_sightVFX.gameObject.SetActive(false);
	}

	private bool m_isOver = false;
	
	[SerializeField] private bool m_isRightSide = false;
	
	[SerializeField] private Smasher m_otherOne;
	
	[SerializeField] private Animator m_shaking;
	[SerializeField] private Animator m_shakingArm;
	[SerializeField] private Transform m_shadow;
	[SerializeField] private Animator m_jaw;
	[SerializeField] private Animator m_eyeAngry;
	[SerializeField] private GameObject m_eyeCry;

	private const string FUNCTION_NAME_WARNING_OVER		= "WarningOver";
	
	private const string ANI_PARAMETER_NAME_SHAKING = "Shaking";
	private const string ANI_NAME_JAW_MOVING 		= "jawMoving";
	private const string ANI_NAME_EYE_ANGRY 		= "eyeAngry";
	
	private const string ANI_NAME_SCIENTIST_IDLE 	= "mainscientist_yoga";
	private const string ANI_NAME_SCIENTIST_COMM 	= "mainscientist_command";
	
	[SerializeField] private AudioClip m_soundWarning;
	[SerializeField] private AudioClip m_soundSmashDownwards;
	[SerializeField] private AudioClip m_soundHitCharacter;
	
	[SerializeField] private GameObject m_fistL1;
	[SerializeField] private GameObject m_fistL2;
	[SerializeField] private GameObject m_fistL3;
	
	[SerializeField] private GameObject m_hardVFXDown;
	[SerializeField] private GameObject m_hardVFXUp;

	[SerializeField] private SkeletonAnimation m_scientist;
	
	public void Init( float speedMove, float speedSmash, float speedRetract, MinMax periodMove, float periodWarning){

		m_speedSmash = speedSmash;
		
		m_speedRetract = speedRetract;
		
		m_periodMove = periodMove;

		// Resetting to UNDEFINED first makes the next SetState a real change, so a second Init
		// still runs the full MOVING_P transition.
		m_state  = eState.UNDEFINED;	
		
		// Cleared before SetState because OnStateWillChange skips sounds, timers and state storage
		// while m_isOver is set.
		m_isOver = false;

		SetState( eState.MOVING_P );
		
		// Only the speed's size matters here. Its sign is rewritten by MovingTowardSelfDirection
		// when the two arms overlap.
		m_moving.Speed = new Vector2( speedMove, 0 );
		
		m_periodWarning = periodWarning;
		EnableColl( true);
	}

	
	public void BeginWorking(){
		SetState( eState.MOVING );
	}
	
	void Start(){
		m_moving.IsMoving = false;
	}
	
	void UpdateSightVFXSortingLayer()
	{
	}

	/// <summary>
	/// Runs the per-state step, and then re-aims the sight every frame so it tracks the arm's x.
	/// WARNING has no step because WarningOver is triggered by a timed Invoke.
	/// </summary>
	void Update () {
		
		if (m_state == eState.UNDEFINED)
			return ;

		switch(m_state){
			case eState.MOVING_P:
				MovingP();
				break;
			case eState.MOVING:
				Moving();
				break;
			case eState.SMASH:
				Smash();
				break;
			case eState.RETRACT:
				Retract();
				break;
			default:
				break;
		}

		UpdateSightPoint();
	}

	/// <summary>
	/// Places the sight and its VFX at the arm's x and at the target's height, only while they are
	/// active.
	/// </summary>
	private void UpdateSightPoint(){
		
		if (m_sight && m_sight.gameObject.activeInHierarchy)
			m_sight.position = new Vector2 (m_smash.position.x , m_targetPosBottom.position.y) ; 
		
		if (m_sightVFX && m_sightVFX.gameObject.activeInHierarchy)
			m_sightVFX.position = new Vector2 (m_smash.position.x , m_targetPosBottom.position.y) ; 
	}

	public void SetState(eState state){
		
		if (m_state != state){
			
			OnStateWillChange( state);
		}
	}

	/// <summary>
	/// Visibility toggles come first and run even after the round is over. Sight shows in MOVING,
	/// MOVING_P and RETRACT. The VFX shows in WARNING and SMASH. The shadow shows in SMASH, or in
	/// RETRACT when not afraid.
	/// </summary>
	private void OnStateWillChange(eState newState){
		if (m_sight)
			m_sight.gameObject.SetActive(newState == eState.MOVING || newState == eState.RETRACT || newState == eState.MOVING_P);
		
		if (m_sightVFX)
			m_sightVFX.gameObject.SetActive(newState == eState.WARNING || newState == eState.SMASH);
		
		if (m_shadow)
			m_shadow.gameObject.SetActive(newState == eState.SMASH ||  (newState == eState.RETRACT && !isAfraid() ));

		if (m_currentDiff == eDifficulty.HARD)
		{
			bool isShowDownVFX = newState == eState.SMASH || newState == eState.WARNING;
			if (m_hardVFXDown)
			{
				m_hardVFXDown.SetActive(isShowDownVFX);
			}
			if (m_hardVFXUp)
			{
				m_hardVFXUp.SetActive(!isShowDownVFX);
			}
		}


		// After OverActive this return also skips storing m_state, so the arm keeps its RETRACT
		// state and only the toggles above still react.
		if (m_isOver)
			return ;

		if (newState == eState.MOVING)
		{
			m_currentTimeMove = m_periodMove.RandomBetween();
		}
		else if (newState == eState.WARNING)
		{
			if (m_eyeAngry && !isCry())
				m_eyeAngry.Play( ANI_NAME_EYE_ANGRY);
			if (m_scientist)
			{
				m_scientist.state.SetAnimation(0, ANI_NAME_SCIENTIST_COMM, false);
				m_scientist.state.AddAnimation(0, ANI_NAME_SCIENTIST_IDLE, true, 0);
			}

			UpdateSightVFXSortingLayer();
			// Schedules WarningOver by name after m_periodWarning seconds. WarningOver only acts
			// if the state is still WARNING when it fires.
			Invoke( FUNCTION_NAME_WARNING_OVER, m_periodWarning);

			SingletonBehaviour<AudioManager>.Instance().Play(m_soundWarning, transform);
		}
		else if (newState == eState.SMASH)
		{
			SingletonBehaviour<AudioManager>.Instance().Play(m_soundSmashDownwards, transform);
		}

		if (m_moving)
			m_moving.IsMoving = (newState == eState.MOVING || newState == eState.MOVING_P);
		
		if (m_shaking)
			m_shaking.SetBool(ANI_PARAMETER_NAME_SHAKING, newState == eState.WARNING);

		m_state = newState;
	}
	
	/// <summary>
	/// Right-side arms get a positive x speed and left-side arms a negative one, keeping the
	/// magnitude. Arms outside the moving states are left alone.
	/// </summary>
	private void MovingTowardSelfDirection(){
		
		if (m_state != eState.MOVING && m_state != eState.MOVING_P) return ;

		if (m_isRightSide){
			var speed = m_moving.Speed;
			speed.x = Mathf.Abs(speed.x);
			m_moving.Speed = speed;
		}
		else{
			var speed = m_moving.Speed;
			speed.x = -Mathf.Abs(speed.x);
			m_moving.Speed = speed;
		}
		
	}
	
	/// <summary>
	/// Before working begins, MovingP only separates overlapping arms and never counts down to a
	/// warning.
	/// </summary>
	private void MovingP(){
		if (IsOverLappingWith(m_otherOne)){
			MovingTowardSelfDirection();
			m_otherOne.MovingTowardSelfDirection();
		}
	}
	
	private void Moving(){
		
		m_currentTimeMove -= Time.deltaTime;
		
		if (IsOverLappingWith(m_otherOne)){
			MovingTowardSelfDirection();
			m_otherOne.MovingTowardSelfDirection();
		}
		
		// If the overlapping partner is already warning, this arm waits. The timer keeps going
		// negative, so it warns on the first frame the overlap ends.
		if (m_currentTimeMove < 0 && !IsOverLapping( eState.WARNING) ){
			
			m_moving.IsMoving = false;
			
			SetState(eState.WARNING);
		}
	}
	
	/// <summary>
	/// Called through Invoke. If HitTurbit or OverActive already moved the arm to RETRACT, the
	/// smash is cancelled.
	/// </summary>
	private void WarningOver(){
		
		if (m_state == eState.WARNING){
			
			SetState(eState.SMASH);
		}
	}
	
	/// <summary>
	/// Grows the stretch until the tip reaches the target height, or 5 when no target is set. It
	/// then shakes the camera, plays the hit sound and starts retracting.
	/// </summary>
	private void Smash(){
		
		var scale = m_smashScale.localScale;
		
		scale.y += m_speedSmash * Time.deltaTime;
		
		SetSmashScale(scale);
		
		if (m_posBottom.position.y <= (m_targetPosBottom ? m_targetPosBottom.position.y : 5f)){
			
			CameraFollow.Shake(CameraFollow.eShakeType.SHAKE_TYPE_HIT_THE_WALL);
			
			SingletonBehaviour<AudioManager>.Instance().Play(m_soundHitCharacter, transform);
			
			SetState( eState.RETRACT);
			
			int tryTime = 0;
			
			// Backs the stretch off in 0.01 steps, at most 10 steps (0.1 in total), while the tip
			// is still below the target.
			while(m_posBottom.position.y < (m_targetPosBottom ? m_targetPosBottom.position.y : 5f)  && tryTime < 10){
				
				tryTime++;
				
				scale = m_smashScale.localScale;
				
				scale.y -= 0.01f;
				
				SetSmashScale( scale);
			}
		}
		
	}

	/// <summary>
	/// Any overshoot of the tip below the target is taken off twice. Example: target at y 1.0 and
	/// tip at 0.7 give an overshoot of 0.3, so scale.y drops by 0.6. The overshoot is measured
	/// before the new scale is applied.
	/// </summary>
	private void SetSmashScale(Vector2 scale){

		float extraLength = (m_targetPosBottom ? m_targetPosBottom.position.y : 5f)  - m_posBottom.position.y;

		if (extraLength > 0 ){
			scale.y -= extraLength * 2;
		}

		m_smashScale.localScale = scale;
		
		Vector2 en = m_smashDown.localPosition;
		
		// Keeps the lower piece at half the new scale below the scaled object. Example: a local y
		// of 0 and a scale.y of 4 put it at -2.
		en.y = m_smashScale.localPosition.y - scale.y * 0.5f;
		
		m_smashDown.localPosition = en;
		
	}
	
	/// <summary>
	/// Afraid arms retract at a tenth of the speed. The scale stops at 0.2, and the state switches
	/// to MOVING only when no overlapping partner is already moving. Otherwise the arm stays at 0.2
	/// and retries each frame.
	/// </summary>
	private void Retract(){
		
		var scale = m_smashScale.localScale;
		
		scale.y += m_speedRetract * (isAfraid() ? 0.1f : 1) * Time.deltaTime;
		
		if (scale.y <= 0.2f){
			
			scale.y = 0.2f;
			
			if (!IsOverLapping( eState.MOVING ) ){
				
				SetState(eState.MOVING);

				if (isAfraid()){
					StopAfraid();
				}
			}
		}

		SetSmashScale(scale);
		
	}
	
	/// <summary>
	/// Retracts, then marks the round over so later SetState calls no longer store a state, and
	/// turns off every child collider.
	/// </summary>
	public void OverActive(){
		
		SetState(eState.RETRACT);
		
		m_isOver = true;
		
		EnableColl( false);
	}
	
	private void EnableColl(bool enable){
		
		var colls = GetComponentsInChildren<Collider2D>();
		
		for(int i = 0; colls != null && i < colls.Length; i ++){
			colls[i].enabled = enable;
		}
	}
	
	/// <summary>
	/// True only when the partner overlaps this arm and is in the given state.
	/// </summary>
	private bool IsOverLapping(eState viaState){
		
		if (IsOverLappingWith(m_otherOne ) && m_otherOne.m_state == viaState ) return true;
		
		return false;
	}

	private void KilledTheCharacter(Killer killer){
		var character = SingletonBehaviour<GameController>.Instance().GetCharacter();
		if (character)
			character.SetAnimation("death_meat", false);
	}
	
	private bool IsOverLappingWith(Smasher other){
		
		if (this != other && other.gameObject.activeSelf){
			// Two arms overlap when their centers are closer than the average of their widths.
			// Example: widths 2 and 3 overlap below a 2.5 gap.
			if ( Mathf.Abs( m_smash.position.x - other.m_smash.position.x ) < (this.SmashWidth + other.SmashWidth ) * 0.5f){
				return true;
			}
		}
		
		return false;
	}

	public MinMax MovingRangX(){
		return m_moving.RangeX;
	}

	/// <summary>
	/// The shaking-arm bool set here is what isAfraid reads, so retract slows and the shadow stays
	/// hidden until StopAfraid clears it.
	/// </summary>
	public void HitTurbit(){
		if (m_eyeAngry && m_eyeAngry.IsCurrentState(ANI_NAME_EYE_ANGRY))
			m_eyeAngry.Play("idle");

		if (m_shakingArm)
			m_shakingArm.SetBool(ANI_PARAMETER_NAME_SHAKING, true);

		if (m_eyeCry)
			m_eyeCry.SetActive(true);
		
		SetState(eState.RETRACT);
	}
	
	void StopAfraid(){
		if (m_shakingArm)
			m_shakingArm.SetBool(ANI_PARAMETER_NAME_SHAKING, false);


		if (m_eyeCry)
			m_eyeCry.SetActive(false);

	}

	bool isCry(){
		if (m_eyeCry)
			return m_eyeCry.activeInHierarchy;
		return false;
		
	}

	/// <summary>
	/// The afraid flag lives only in the shaking-arm animator's bool. Without that animator the arm
	/// is never afraid.
	/// </summary>
	bool isAfraid(){
		if (m_shakingArm)
			return m_shakingArm.GetBool(ANI_PARAMETER_NAME_SHAKING);
		
		return false;
		
	}
}
