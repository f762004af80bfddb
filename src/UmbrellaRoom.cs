/*
 * A vertical falling room. LoadHazards lays hazard rows downward from the action-zone entry to its
 * end, reading fall speed, cannon fire interval and cannonball speed from the difficulty. It snaps
 * cannons and coin markers to fixed x positions relative to the room. Touch and release switch the
 * player between sprint falling and slow falling, but only while the linked TriggerToFall allows
 * slow fall. A press made before the player reaches that trigger is remembered and replayed from
 * its onPlayerEnter callback. OnRestart resets this state on Start and on Restart.
 */
using UnityEngine;
using Characters;

public class UmbrellaRoom : RoomBase
{
    private const string ATTRIBUTE_KEY_INTERVAL_TIME = "CannonFierIntervalTime";
    private const string ATTRIBUTE_KEY_CANNONBALL_SPEED = "CannonBallSpeedX";
    private const string ATTRIBUTE_KEY_FALL_SPEED = "FallSpeed";

    /// <summary>
    /// Lane ranges are offsets added to the room's x position when hazards are placed.
    /// </summary>
    [SerializeField]
    private MinMax m_laneLeft = MinMax.zero;
    [SerializeField]
    private MinMax m_laneMidd = MinMax.zero;
    [SerializeField]
    private MinMax m_laneRigh = MinMax.zero;

    /// <summary>
    /// The ratio passed to SprintFall while the screen is held.
    /// </summary>
    [SerializeField]
    private float m_ratioSpeedFall = 0;
    /// <summary>
    /// Coin markers are placed at this offset from the room's x position.
    /// </summary>
    [SerializeField]
    private float m_coinMarkerOffsetX = 0;

    [SerializeField]
    TriggerToFall m_triggerToFall;

    float m_intervalTimeCannonFire;
    float m_speedCannonBall;

    /// <summary>
    /// True from a successful sprint start until the matching slow-down. It makes PlayerFalingSlow
    /// call SlowFall and EndTeach only after a BeginHold.
    /// </summary>
    protected bool m_isSprint = false;

    PolicyCreateHazardsWithCoins m_policyCreateHazards;

    /// <summary>
    /// Tracks whether a touch is currently held, so entering the fall trigger while holding can
    /// start a sprint.
    /// </summary>
    private bool m_isPressed;

    [SerializeField]
    private float m_cameraZoomOutSize = 5.8f;
    [SerializeField]
    private float m_cameraZoomOutSmoothTime = 0.5f;

    protected override void Start()
    {
        base.Start();
        OnRestart();
    }

    void OnRestart()
    {
        // Re-hooked on every restart. Slow fall starts false, and while it is false a touch
        // neither sprints nor slows the player.
        m_triggerToFall.onPlayerEnter = OnPlayerEnterTriggerToFall;
        m_triggerToFall.CanSlowFall = false;

        m_isPressed = false;

        m_isSprint = false;
    }

    public override void OnEnterRoom()
    {
        base.OnEnterRoom();
    }

    public override void OnExitActionZone()
    {
        base.OnExitActionZone();
    }

    public override void OnTouch(Vector3 position)
    {
        base.OnTouch(position);

        m_isPressed = true;
        PlayerFalingFast();
    }

    public override void OnRelease(Vector3 position)
    {
        base.OnRelease(position);

        m_isPressed = false;
        PlayerFalingSlow();
    }

    protected override void LoadHazards(Difficulty difficulty)
    {
        m_policyCreateHazards = gameObject.GetComponent<PolicyCreateHazardsWithCoins>();
        if (m_policyCreateHazards) {
            m_policyCreateHazards.Init(m_colliderActionZoneEnd.position.y, Direction.DOWN);
        }

        // Written to a static on TriggerToFall, so it applies to every instance.
        TriggerToFall.SpeedFall = difficulty.ValueFloat(ATTRIBUTE_KEY_FALL_SPEED);
        m_intervalTimeCannonFire = difficulty.ValueFloat(ATTRIBUTE_KEY_INTERVAL_TIME);
        m_speedCannonBall = difficulty.ValueFloat(ATTRIBUTE_KEY_CANNONBALL_SPEED);

        Vector3 startPosition = difficulty.HazardCreater.transform.position;
        // The x position comes from the template and the starting y from the action-zone entry.
        startPosition.y = m_colliderActionZoneIn.position.y;

        // Walks downward, subtracting each row's gap until y passes the end. For example, with the
        // entry at 0, the end at -20 and gaps of 6, rows sit at 0, -6, -12 and -18, and -24 ends
        // the loop.
        while (startPosition.y > m_colliderActionZoneEnd.position.y)
        {
            // One copy of the HazardCreater template per row, recorded in m_hazardGameObjects.
            GameObject hazardGameObject = Instantiate(difficulty.HazardCreater);
            m_hazardGameObjects.Add(hazardGameObject);

            hazardGameObject.SetActive(true);
            hazardGameObject.transform.SetParent(this.transform);
            hazardGameObject.transform.position = startPosition;

            HazardCreater creater = hazardGameObject.GetComponent<HazardCreater>();
            startPosition.y -= CreateHazards(creater, difficulty.Distance.RandomBetween());
        }
    }

    /// <summary>
    /// Returns the vertical gap to the next row. That is the policy's value when a
    /// PolicyCreateHazardsWithCoins is present, otherwise distanceNextY unchanged. Without the
    /// policy, hazards stays null, so no hazards are made here and the random distance is returned.
    /// </summary>
    private float CreateHazards(HazardCreater creater, float distanceNextY)
    {
        float distance = distanceNextY;
        Transform[] hazards = null;

        if (m_policyCreateHazards) {
            distance = m_policyCreateHazards.CreateHazards(creater, distanceNextY, out hazards);
        }

        if (hazards == null)
        {
            return distance;
        }
        float posX = this.transform.position.x;

        // Fixed hazard position x
        foreach (Transform hazard in hazards)
        {
            Vector3 pos = hazard.position;
            Cannon cannon = hazard.GetComponent<Cannon>();
            if (cannon)
            {
                cannon.SpeedCannonBall = new Vector2(m_speedCannonBall, 0);
                cannon.SetFireIntervalTime(m_intervalTimeCannonFire);
                // Cannons firing right go to the left lane's minimum and cannons firing left to
                // the right lane's maximum. For example, with the room at x 10 and m_laneLeft.Min
                // at -3, a right-firing cannon goes to x 7. A cannon facing any other way keeps
                // its x but still gets the speed and interval.
                if (cannon.DirectionFire ==  Direction.RIGHT)
                {
                    pos.x = m_laneLeft.Min + posX;
                }
                else if (cannon.DirectionFire ==  Direction.LEFT)
                {
                    pos.x = m_laneRigh.Max + posX;
                }
            }
            else if (hazard.CompareTag("CoinMarker"))
            {
                pos.x = m_coinMarkerOffsetX + posX;
            }
            
            // Hazards that are neither cannons nor coin markers are written back with their
            // position unchanged.
            hazard.position = pos;
        }

        return distance;
    }

    /// <summary>
    /// Sprints only if the character is alive and controllable and slow fall is allowed. BeginHold
    /// starts the teaching hold that EndTeach closes. The SkillEatFire handstand runs for any
    /// living character, whether or not slow fall is allowed.
    /// </summary>
    private void PlayerFalingFast()
    {
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character != null && !character.IsDead())
        {
            if (m_triggerToFall.CanSlowFall && !character.IsNotControl())
            {
                character.SprintFall(m_ratioSpeedFall);
                m_isSprint = true;

                this.BeginHold();
            }

            SkillEatFire skillEatFire = character.GetComponent<SkillEatFire>();
            if ( skillEatFire ) {
                skillEatFire.Handstand();
            }
        }
    }

    /// <summary>
    /// Slows down only after a sprint started here, pairing EndTeach with the earlier BeginHold.
    /// The SkillEatFire stand runs for any character present.
    /// </summary>
    private void PlayerFalingSlow()
    {
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if ( character )
        {
            if (m_triggerToFall.CanSlowFall && m_isSprint && !character.IsNotControl())
            {
                m_isSprint = false;
                character.SlowFall();

                this.EndTeach();
            }

            SkillEatFire skillEatFire = character.GetComponent<SkillEatFire>();
            if ( skillEatFire ) {
                skillEatFire.Stand();
            }
        }
    }

    /// <summary>
    /// Covers a touch that began before the player entered the fall trigger.
    /// </summary>
    private void OnPlayerEnterTriggerToFall()
    {
        if ( m_isPressed )
        {
            PlayerFalingFast();
        }
    }

    public override void Restart()
    {
        base.Restart();
        OnRestart();
    }
}
