/*
 * Runs one piranha through a status state machine. An idle fish flees from a character that has
 * the fish-eating skill. It can instead charge at a point near a player who touched its trigger,
 * bite, hold that player bobbing, and then swim back and forth on an added Moving2D. Attack, fired
 * shortly after the trigger touch, sends every tagged piranha near the player its own random
 * target. Whale code takes fish in through InWhaleMouth and CatchAFish, then calls BeEaten, which
 * plays the death animation and deactivates the fish. All per-frame logic pauses while the fish is
 * outside the viewport margin.
 */
using UnityEngine;

/// <summary>
/// Implementing Moving2DMessageListener lets OnMovingToPingPongPoint switch the eating animation to
/// match the sign of the Moving2D speed.
/// </summary>
public class Piranha : MonoBehaviour, Moving2DMessageListener
{
    [SerializeField]
    private float			m_fleeDistance;

    [SerializeField]
    private MinMax			m_fleeSpeedRange;

    /// <summary>
    /// Chosen once when the fish enters FLEE, then applied every frame by Flee for the rest of the
    /// flee.
    /// </summary>
    private Vector2 		m_fleeSpeed;

    /// <summary>
    /// Attack is scheduled by name through Invoke, so this string must match that method's name;
    /// the call runs 0.05 s after the player touches the trigger.
    /// </summary>
    const string	FUNC_NAME_ATTACK		= "Attack";
    const float		TIME_INVOKE_ATTACK		= 0.05f;

    /// <summary>
    /// Idle, death and eat animations come in left/right pairs, and m_isFaceLeft picks which one of
    /// each pair is used.
    /// </summary>
    const string	ANI_NAME_IDLE_LEFT		= "smallfish";
    const string	ANI_NAME_IDLE_RIGHT		= "smallfish3";
    const string	ANI_NAME_DEATH_LEFT		= "smallfish2";
    const string	ANI_NAME_DEATH_RIGHT	= "smallfish4";
    const string	ANI_NAME_EAT_LEFT		= "smallfish_fast";
    const string	ANI_NAME_EAT_RIGHT		= "smallfish_fast02";

    [SerializeField]
    private MinMax		m_randomScale;
    [SerializeField]
    private float		m_offsetCharacter;				// 攻击范围在物品碰撞器的坐标方位

    [SerializeField]
    private MinMax		m_speedX;				// 随即速度
    [SerializeField]
    private MinMax		m_speedY;
    [SerializeField]
    private MinMax		m_rangeX;				// 随机活动范围
    [SerializeField]
    private MinMax		m_rangeY;

    /// <summary>
    /// Starts true to match the idle-left animation set in Start.
    /// </summary>
    private bool		m_isFaceLeft		= true;

    #region Enum

    /// <summary>
    /// IDLE is the default value, so a new fish starts idle. WHALEEFFECT can only be entered from
    /// IDLE. DEATH is checked by BeEaten, Charge and InWhaleMouth so a dead fish ignores them.
    /// </summary>
    private enum Status
    {
        IDLE,
        WHALEEFFECT,
        SWALLOWEN,                  // 被吞噬

        CHARGE,
        CHOMP,

        DEATH,
        FLEE,
    }

    #endregion

    [SerializeField]
    private float	m_distanceCharacter		= 5.0f;             // 巡航距离
    [SerializeField]
    public float	ChargeSpeed;

    private Status 		_status;
    /// <summary>
    /// World point this fish charges to; getting within 0.0001 of it switches the fish to CHOMP.
    /// </summary>
    private Vector3 	_target;
    private Transform	_whale;
    /// <summary>
    /// Set only on the fish whose trigger the player entered. Recruited fish receive targets
    /// through Charge, which leaves this null, so only that one fish bobs the player during CHOMP.
    /// </summary>
    private Transform	m_target;

    /// <summary>
    /// Player's y at capture; the CHOMP bob is centred on it.
    /// </summary>
    private	float	m_posYCharacterDeath;						// 网中人物死亡时的Y坐标
    /// <summary>
    /// Tracks whether the skeleton renderer was switched off by CheckVisible, so that it is only
    /// toggled when visibility changes.
    /// </summary>
    private bool	m_isVisible				= true;             // 摄像机可见
    private	SkeletonAnimation m_ske;

    /// <summary>
    /// Bob amplitude of 0.1 units at 2 rad/s, giving a full up-and-down cycle of about 3.14 s.
    /// </summary>
    const float	U_D_RADIUS	= 0.1f;
    const float	U_D_SPEED	= 2.0f;

    [SerializeField]
    private AudioClip[]	m_soundBite;

	// Use this for initialization
	void Start ()
    {
	    // Later methods call m_ske.state directly, so the fish relies on a SkeletonAnimation being
	    // on this object.
	    m_ske = GetComponent<SkeletonAnimation>();
        if (m_ske)
        {
            m_isFaceLeft = true;
            m_ske.state.SetAnimation(0, ANI_NAME_IDLE_LEFT, true);
        }

        // Each direction change reported by UpdateFaceDirection resets track 0 to the idle loop
        // for the new side.
        UpdateFaceDirection dirComp = GetComponent<UpdateFaceDirection>();
        if(dirComp)
        {
            dirComp.OnChangeDirection += OnChangeDirection;
        }

        transform.localScale = Vector2.one * m_randomScale.RandomBetween();
	}

    void OnChangeDirection(bool isLeft)
    {
        m_isFaceLeft = isLeft;
        if (m_isFaceLeft)
        {
            m_ske.state.SetAnimation(0, ANI_NAME_IDLE_LEFT, true);
        }
        else
        {
            m_ske.state.SetAnimation(0, ANI_NAME_IDLE_RIGHT, true);
        }
    }

    /// <summary>
    /// Entering DEATH first makes repeat calls return early. Disabling the collider stops further
    /// trigger callbacks.
    /// </summary>
    public void BeEaten()
    {
        if (_status == Status.DEATH)
        {
            return;
        }

        _status = Status.DEATH;
        Collider2D cd = GetComponent<Collider2D>();
        if (cd)
        {
            cd.enabled = false;
        }

        m_ske.state.SetAnimation(0, m_isFaceLeft ? ANI_NAME_DEATH_LEFT : ANI_NAME_DEATH_RIGHT, false);
        // When an animation on this state ends, which includes the non-looping death clip, the
        // fish is deactivated.
        m_ske.state.End += (state, trackIndex) =>
        {
            gameObject.SetActive(false);
        };
    }

    /// <summary>
    /// Sets SWALLOWEN without checking the current status.
    /// </summary>
    public void Swallow()
    {
        _status = Status.SWALLOWEN;
    }

    /// <summary>
    /// Only an IDLE fish reacts to the player. A player with a SkillEatFish component, or an active
    /// god mode from either source, is ignored.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (_status == Status.IDLE && other.gameObject.CompareTag("Player"))
        {
            CharacterBase character = other.gameObject.GetComponentInParent<CharacterBase>();
            if (character != null)
            {
                SkillEatFish skill_eatFish = character.GetComponent<SkillEatFish>();
                if (skill_eatFish != null)
                {
                    // Having SkillEatFish at all, whatever its state, makes the player immune
                    // here; Update uses the same component to make idle fish flee.
                    return;
                }

                SkillGodMode skill_god = character.GetComponent<SkillGodMode>();
                if(skill_god && skill_god.IsGod)
                {
                    return;
                }

                GodModeBase godBehaviour = character.GetComponent<GodModeBase>();
                if(godBehaviour && godBehaviour.IsGod())
                {
                    return;
                }

                m_target	= character.transform;
                // The y is recorded before the attack starts so the later bob is centred on the
                // capture height.
                m_posYCharacterDeath = m_target.position.y;

                Invoke(FUNC_NAME_ATTACK, TIME_INVOKE_ATTACK);
            }
        }

        // Reached only when none of the player checks above returned early.
        InWhaleMouth(other);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        InWhaleMouth(other);
    }

    /// <summary>
    /// Matches a collider named EffectCircle that has a Whale among its parents. This fish's
    /// collider is disabled before CatchAFish, which may still reject the fish; either way this
    /// collider no longer produces trigger callbacks, so the fish is not offered again.
    /// </summary>
    void InWhaleMouth(Collider2D other)
    {
        if (other.gameObject.name.Equals("EffectCircle") && _status != Status.DEATH)
        {
            Whale whale = other.gameObject.GetComponentInParent<Whale>();
            if (whale)
            {
                Collider2D cd = GetComponent<Collider2D>();
                if (cd)
                {
                    cd.enabled = false;
                }

                whale.CatchAFish(gameObject);
            }
        }
    }

    /// <summary>
    /// True only while the fish is being pulled by the whale effect.
    /// </summary>
    public bool IsOnEffect()
    {
        if (_status == Status.WHALEEFFECT)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only an idle fish can be pulled, so charging, fleeing or dead fish ignore this call.
    /// </summary>
    public void WhaleEffect()
    {
        if (_status == Status.IDLE)
        {
            _status = Status.WHALEEFFECT;
        }
    }

    /// <summary>
    /// Builds the target rectangle and sends each nearby piranha an independent random point in it.
    /// For example, renderer bounds from x 2 to 4 with an offset of 0.5 give an x range of 1.5 to
    /// 4.5.
    /// </summary>
    void Attack()
    {
        if (m_target == null)
        {
            return;
        }

        // 攻击范围
        MinMax rangeX;
        MinMax rangeY;
        Renderer renderer = m_target.GetComponent<Renderer>();
        if (renderer)
        {
            rangeX = new MinMax(renderer.bounds.min.x - m_offsetCharacter, renderer.bounds.max.x + m_offsetCharacter);
            rangeY = new MinMax(renderer.bounds.min.y - m_offsetCharacter, renderer.bounds.max.y + m_offsetCharacter);
        }
        else
        {
            rangeX = new MinMax(m_target.position.x - m_offsetCharacter, m_target.position.x + m_offsetCharacter);
            rangeY = new MinMax(m_target.position.y - m_offsetCharacter, m_target.position.y + m_offsetCharacter);
        }

        // FindGameObjectsWithTag returns only active objects. This fish takes part too if it
        // carries the tag and is close enough.
        GameObject[] piranhas = GameObject.FindGameObjectsWithTag("Piranha");
        for (int i = 0; i < piranhas.Length; i++)
        {
            if (IsInCamera(piranhas[i]))
            {
                Piranha p = piranhas[i].GetComponent<Piranha>();
                if (p != null)
                {
                    p.Charge(new Vector2(rangeX.RandomBetween(), rangeY.RandomBetween()));
                }
            }
        }
    }

    /// <summary>
    /// A plain 2D distance test against m_target; it does not involve a camera.
    /// </summary>
    bool IsInCamera(GameObject piranha)
    {
        return Vector2.Distance(piranha.transform.position, m_target.position) < m_distanceCharacter;
    }

    /// <summary>
    /// Ignored once the fish is dead. The fish turns right only when the target lies to its right;
    /// a target on the left leaves the current facing unchanged.
    /// </summary>
    public void Charge(Vector3 target)
    {
        if (_status == Status.DEATH)
        {
            return;
        }
        _target = target;
        _status = Status.CHARGE;

        if (transform.position.x < target.x)
        {
            m_isFaceLeft = false;
            m_ske.state.SetAnimation(0, ANI_NAME_IDLE_RIGHT, true);
        }
    }

    /// <summary>
    /// Moves by m_fleeSpeed per second along the transform's own axes.
    /// </summary>
    void Flee()
    {
        transform.Translate(m_fleeSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Counts the fish as visible inside a 10% margin around the viewport; for example, a viewport
    /// x of 1.05 still counts. The skeleton is enabled or disabled only when the state flips.
    /// </summary>
    void CheckVisible()
    {
        Vector3 posInCamera = Camera.main.WorldToViewportPoint(transform.position);
        if (posInCamera.y < -0.1f || posInCamera.x > 1.1f || posInCamera.y > 1.1f || posInCamera.x < -0.1f)
        {
            if(m_isVisible && m_ske != null)
            {
                m_isVisible = false;
                m_ske.enabled = false;
            }
        }
        else
        {
            if(m_isVisible == false && m_ske != null)
            {
                m_isVisible = true;
                m_ske.enabled = true;
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Visibility is checked before any state logic, so an off-screen fish freezes in every
        // state, including the charge and the CHOMP bob.
        CheckVisible();

        if (!m_isVisible)
        {
            // not update logic when not visible.
            return;
        }

        if (_status == Status.IDLE)
        {
            CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
            if(character)
            {
                SkillEatFish	b_eatFish = character.GetComponent<SkillEatFish>();
                if(b_eatFish)
                {
                    // 靠近吃鱼精灵游走
                    if(Vector2.Distance(transform.position, character.transform.position) < m_fleeDistance)
                    {
                        // The direction comes from a random point in the unit square, which is
                        // then normalized, so only its angle is kept.
                        m_fleeSpeed = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
                        m_fleeSpeed.Normalize();
                        m_fleeSpeed		*= m_fleeSpeedRange.RandomBetween();

                        // Only a positive x velocity switches the fish to face right; otherwise it
                        // keeps its current facing.
                        if (m_fleeSpeed.x > 0)
                        {
                            m_isFaceLeft = false;
                            m_ske.state.SetAnimation(0, ANI_NAME_IDLE_RIGHT, true);
                        }

                        _status = Status.FLEE;
                    }
                }
            }
        }

        else if (_status == Status.FLEE)
        {
            Flee();
        }

		else if (_status == Status.CHARGE)
		{
            // MoveTowards never overshoots, so the distance does reach the arrival threshold.
            transform.position = Vector2.MoveTowards(transform.position, _target, Time.deltaTime * ChargeSpeed);
            
            if (Vector2.Distance(transform.position, _target) < 0.0001f)
            {
                // Arrival runs once, because the status leaves CHARGE. It plays the eat loop and a
                // bite sound, triggers DeathEffect when the active room is a PiranhaTank, and
                // starts the swim.
                _status = Status.CHOMP;
                m_ske.state.SetAnimation(0, m_isFaceLeft ? ANI_NAME_EAT_LEFT : ANI_NAME_EAT_RIGHT, true);

                if(m_soundBite.Length > 0)
                {
                    SingletonBehaviour<AudioManager>.Instance().Play(m_soundBite[Random.Range(0, m_soundBite.Length)], transform);
                }

                Room room = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
                if (room)
                {
                    PiranhaTank r = room as PiranhaTank;
                    if (r)
                    {
                        r.DeathEffect();
                    }
                }

                // 游动
                Moving2D swim = gameObject.AddComponent<Moving2D>();
                if (swim)
                {
                    Vector2 localPos = transform.localPosition;
                    // Example: a local x of 3 and a drawn range of 1.5 give a RangeX from 1.5 to
                    // 4.5.
                    swim.Speed = new Vector2(m_speedX.RandomBetween(), m_speedY.RandomBetween());
                    float range = m_rangeX.RandomBetween();
                    swim.RangeX = new MinMax(localPos.x - range, localPos.x + range);
                    range = m_rangeY.RandomBetween();
                    swim.RangeY = new MinMax(localPos.y - range, localPos.y + range);
                }
            }
		}

		// 人物死亡效果
		else if (_status == Status.CHOMP)
		{
			// Only x is kept. y becomes the capture y plus sin(t·2)·0.1, so at t ≈ 0.785 s the
			// player sits 0.1 above the capture height.
			if (m_target)
			{
                Vector2 posTarget = m_target.position;
                posTarget.y = m_posYCharacterDeath + Mathf.Sin(Time.timeSinceLevelLoad * U_D_SPEED) * U_D_RADIUS;
                m_target.position = posTarget;
			}
		}

		else if (_status == Status.SWALLOWEN)
		{
			// Glides at 10 units/s toward the centre of the whale's polygon collider, but only
			// while the fish is left of that centre; at or past it, the fish stops moving.
			if (_whale)
			{
				PolygonCollider2D col = _whale.GetComponent<PolygonCollider2D>();
				if (col)
				{
					if (transform.position.x < col.bounds.center.x)
					{
						transform.position = Vector2.MoveTowards(transform.position, col.bounds.center, Time.deltaTime * 10f);
					}
				}
			}
		}

        else if (_status == Status.WHALEEFFECT)
        {
            // Moves toward a point 0.5 units right of the whale collider's centre at 5 units/s.
            // The fish is swallowed once its collider centre lies inside the polygon, or once it
            // has passed entirely to the left of it.
            PolygonCollider2D col = _whale.GetComponent<PolygonCollider2D>();
            if (col)
            {
                Vector3 posDelta = new Vector3(0.5f, 0, 0);
                transform.position = Vector2.MoveTowards(transform.position, col.bounds.center + posDelta, Time.deltaTime * 5);

                if (col.OverlapPoint(GetComponent<Collider2D>().bounds.center))
                {
                    _status = Status.SWALLOWEN;
                    // Parenting to the whale makes the fish move with it from now on.
                    transform.parent = _whale;

                    SkeletonAnimation ske = GetComponent<SkeletonAnimation>();
                    if (ske)
                    {
                        ske.Reset();

                        Spine.TrackEntry aniTrack = ske.state.SetAnimation(1, ANI_NAME_DEATH_LEFT, false);
                        // The death clip plays on track 1, and the object is destroyed once that
                        // clip's duration has elapsed.
                        Destroy(gameObject, aniTrack.animation.duration);
                    }
                }

                // Covers a fish whose right edge has passed the left edge of the whale's polygon
                // without its centre ever falling inside.
                if (GetComponent<Collider2D>().bounds.max.x < col.bounds.min.x)
                {
                    _status = Status.SWALLOWEN;
                    transform.parent = _whale;

                    SkeletonAnimation ske = GetComponent<SkeletonAnimation>();
                    if (ske)
                    {
                        ske.Reset();

                        Spine.TrackEntry aniTrack = ske.state.SetAnimation(1, ANI_NAME_DEATH_LEFT, false);
                        Destroy(gameObject, aniTrack.animation.duration);
                    }
                }
            }
        }
	}

    #region Moving2DMessageListener

    /// <summary>
    /// A null sender is ignored. After each turn the facing follows the Moving2D speed sign, and a
    /// zero x speed counts as facing right.
    /// </summary>
    public void OnMovingToPingPongPoint(GameObject sender)
    {
        if (sender == null)
        {
            return;
        }

        Moving2D swim = sender.GetComponent<Moving2D>();
        if (swim)
        {
            m_isFaceLeft = swim.Speed.x < 0;
            m_ske.state.SetAnimation(0, m_isFaceLeft ? ANI_NAME_EAT_LEFT : ANI_NAME_EAT_RIGHT, true);
        }
    }

    #endregion
}
