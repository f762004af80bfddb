using UnityEngine;

/// <summary>
/// Boxing ring: on entering the action zone the ropes close, and the player runs back and forth
/// between them (room actions "ChangeDirectionL" at the right rope and "ChangeDirectionR" at the
/// left rope turn it round) while a tap jumps. After the difficulty's "ClosedTime" seconds, or at
/// RemoveMaxRange, the right rope opens and the player runs out. The fist pair smashes from the zone
/// entry until the rope opens or the zone is left.
/// </summary>
public class BoxingRing : RoomBase
{
    private const string ROOM_ACTION_TURN_LEFT = "ChangeDirectionL";
    private const string ROOM_ACTION_TURN_RIGHT = "ChangeDirectionR";
    private const string ATTRIBUTE_KEY_CLOSED_TIME = "ClosedTime";

    /// <summary>
    /// The right-hand limit (rope and its turn action) that keeps the player in the ring.
    /// </summary>
    [SerializeField] private GameObject m_maxRange;
    [SerializeField] private float m_closedTime = 10f;

    private bool m_isStageClosed;
    private float m_closedTimer;

    public bool IsStageClosed()
    {
        return m_isStageClosed;
    }

    public void RemoveMaxRange()
    {
        m_isStageClosed = false;
        if (m_maxRange)
        {
            m_maxRange.SetActive(false);
        }
        foreach (Smasher smasher in GetComponentsInChildren<Smasher>())
        {
            smasher.OverActive();
        }
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.ChangeSpeed(1f);
        }
    }

    public override void OnEnterRoomLoad()
    {
        base.OnEnterRoomLoad();
        foreach (RoomAction roomAction in GetComponentsInChildren<RoomAction>(true))
        {
            roomAction.SetActionRunner(RoomActionRunner);
        }
    }

    protected override void OnSetDifficulty(Difficulty difficulty)
    {
        float closedTime = difficulty.ValueFloat(ATTRIBUTE_KEY_CLOSED_TIME);
        if (closedTime > 0f)
        {
            m_closedTime = closedTime;
        }
    }

    /// <summary>
    /// The tier's hazards stand in the ring under its hazard creater, which also places the fist pair;
    /// the fists take the tier's speeds and periods.
    /// </summary>
    protected override void LoadHazards(Difficulty difficulty)
    {
        difficulty.HazardCreater.SetActive(true);
        foreach (Transform hazard in difficulty.HazardCreater.GetComponent<HazardCreater>().Create())
        {
            m_hazardGameObjects.Add(hazard.gameObject);
        }
        foreach (Smasher smasher in GetComponentsInChildren<Smasher>())
        {
            smasher.SetLevel(GetDifficulty());
            smasher.Init(difficulty.ValueFloat("SpeedMove"), difficulty.ValueFloat("SpeedSmash"), difficulty.ValueFloat("SpeedRetract"),
                new MinMax(difficulty.ValueFloat("PeriodMoveMin"), difficulty.ValueFloat("PeriodMoveMax")), difficulty.ValueFloat("PeriodWarning"));
        }
    }

    public override void OnEnterActionZone()
    {
        base.OnEnterActionZone();
        m_isStageClosed = true;
        m_closedTimer = m_closedTime;
        if (m_maxRange)
        {
            m_maxRange.SetActive(true);
        }
        foreach (Smasher smasher in GetComponentsInChildren<Smasher>())
        {
            smasher.BeginWorking();
        }
    }

    public override void OnExitActionZone()
    {
        base.OnExitActionZone();
        foreach (Smasher smasher in GetComponentsInChildren<Smasher>())
        {
            smasher.OverActive();
        }
    }

    void Update()
    {
        if (!m_isStageClosed)
        {
            return;
        }
        m_closedTimer -= Time.deltaTime;
        if (m_closedTimer <= 0f)
        {
            RemoveMaxRange();
        }
        AimFists();
    }

    /// <summary>
    /// A fist is aimed while it slides (before its warning): it hovers over the player's spot, within
    /// its range, and comes down to its pair's bottom there.
    /// </summary>
    private void AimFists()
    {
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character == null)
        {
            return;
        }
        foreach (Smasher smasher in GetComponentsInChildren<Smasher>())
        {
            Moving2D moving = smasher.GetComponentInChildren<Moving2D>();
            if (moving != null && moving.IsMoving)
            {
                Vector3 local = smasher.transform.InverseTransformPoint(character.transform.position);
                smasher.SetSmashLocalPosition(new Vector2(local.x, moving.transform.localPosition.y), smasher.transform.parent.Find("Bottom"));
            }
        }
    }

    /// <summary>
    /// A turn action fires once per contact, so it is armed again at once for the next pass.
    /// </summary>
    private void RoomActionRunner(RoomAction roomAction)
    {
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character == null)
        {
            return;
        }
        if (roomAction.ActionName.Equals(ROOM_ACTION_TURN_LEFT) && m_isStageClosed)
        {
            character.ChangeSpeed(-1f);
        }
        else if (roomAction.ActionName.Equals(ROOM_ACTION_TURN_RIGHT))
        {
            character.ChangeSpeed(1f);
        }
        roomAction.Reset();
    }

    public override void OnTouch(Vector3 position)
    {
        base.OnTouch(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            BeginClick();
            character.Jump();
        }
    }

    public override void OnRelease(Vector3 position)
    {
        base.OnRelease(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.StopJump();
        }
        EndTeach();
    }

    public override void Reset()
    {
        base.Reset();
        m_isStageClosed = false;
        if (m_maxRange)
        {
            m_maxRange.SetActive(true);
        }
    }
}
