/*
 * A horizontal swimming room. LoadHazards lays hazard rows rightward from the action-zone entry to
 * its end. It places each hazard on a sloped line through m_positionHazardUpRef at angle
 * m_eulerAngleZ, lowers bottom-type hazards and coin markers by m_heightUpByDown, and scales the
 * other hazards by the difficulty's scale. An optional repeat-count policy is used only when the
 * difficulty curve's difficulty is a target for it. Hold and release start and stop a swim dive,
 * pairing BeginHold with EndTeach, and only while ColliderNoSwim allows swimming. That state is
 * reset on each room entry.
 */
using UnityEngine;
using Characters;

public class UnderwaterCave : RoomBase
{
    private const string ATTRIBUTE_KEY_HAZARD_SAME_TYPE_ALLOWED_AMOUNT = "AllowedSameHazardTypeAmount";
    private const string ATTRIBUTE_KEY_HAZARD_SCALE = "ScaleHazrd";

    /// <summary>
    /// The slope angle of the hazard line, in degrees. 0 keeps every hazard at the reference
    /// height.
    /// </summary>
    [SerializeField]
    private float m_eulerAngleZ = 0;

    [SerializeField]
    private Transform m_positionHazardUpRef;
    /// <summary>
    /// How far bottom-type hazards and coin markers are lowered from the sloped line.
    /// </summary>
    [SerializeField]
    private float m_heightUpByDown = 0;

    /// <summary>
    /// Multiplier applied to the localScale of non-coin hazards. It stays 0 until LoadHazards reads
    /// the difficulty.
    /// </summary>
    private float m_scaleHazard = 0;

    private PolicyCreateHazardsWithCoins m_policyCreateHazards;
    private PolicyCreateHazardRepeatCountBaseLocationType m_policyCreateHazardCountBaseLocationType;

    public override void OnEnterRoom()
    {
        base.OnEnterRoom();

        // ColliderNoSwim is reset through a static call on every entry.
        ColliderNoSwim.Reset();
    }

    public override void OnHold(Vector3 position)
    {
        if (ColliderNoSwim.CanSwim())
        {
            CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
            if (character)
            {
                if (character.GetState() == CharacterBase.eCharacterState.STATE_SWIMMING)
                {
                    // As in the piranha tank, the teacher answers when a dive starts.
                    if (character.IsSwimDiving == false)
                    {
                        BeginHold();
                    }
								character.SwimDive();
                }
            }
        }
    }

    public override void OnRelease(Vector3 position)
    {
        if (ColliderNoSwim.CanSwim())
        {
            CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
            if (character)
            {
                if (character.GetState() == CharacterBase.eCharacterState.STATE_SWIMMING)
                {
                    // EndTeach runs only when a dive was in progress, which matches the BeginHold
                    // above.
                    if (character.IsSwimDiving == true)
                    {
                        EndTeach();
                    }
                    character.StopSwimDive();
                }
            }
        }
    }

    protected override void LoadHazards(Difficulty difficulty)
    {
        m_policyCreateHazards = gameObject.GetComponent<PolicyCreateHazardsWithCoins>();
        if (m_policyCreateHazards) {
            m_policyCreateHazards.Init(m_colliderActionZoneEnd.position.x, Direction.RIGHT);
        }

        m_policyCreateHazardCountBaseLocationType = gameObject.GetComponent<PolicyCreateHazardRepeatCountBaseLocationType>();
        if ( m_policyCreateHazardCountBaseLocationType ) {
            // The policy is kept only for a targeted difficulty. Otherwise the field is nulled, so
            // CreateHazards skips both Check and SetPreviousHazard.
            if ( m_policyCreateHazardCountBaseLocationType.IsTargetDifficulty( m_difficultyCurveData.Difficulty ) ) {
                m_policyCreateHazardCountBaseLocationType.Init( difficulty.ValueInt(ATTRIBUTE_KEY_HAZARD_SAME_TYPE_ALLOWED_AMOUNT) );
            } else {
                m_policyCreateHazardCountBaseLocationType = null;
            }
        }

        m_scaleHazard = difficulty.ValueFloat(ATTRIBUTE_KEY_HAZARD_SCALE);

        Vector2 startPosition = difficulty.HazardCreater.transform.position;
        startPosition.x = m_colliderActionZoneIn.position.x;

        // For example, with the entry at x 0, the end at 30 and gaps of 8, rows sit at 0, 8, 16
        // and 24, and 32 ends the loop.
        while (startPosition.x < m_colliderActionZoneEnd.position.x)
        {
            GameObject hazardGameObject = Instantiate(difficulty.HazardCreater);
            m_hazardGameObjects.Add(hazardGameObject);

            hazardGameObject.SetActive(true);
            hazardGameObject.transform.SetParentE(this.transform);
            hazardGameObject.transform.position = startPosition;

            HazardCreater creater = hazardGameObject.GetComponent<HazardCreater>();
            startPosition.x += CreateHazards(creater, (float)difficulty.Distance.RandomBetween());
        }
    }

    /// <summary>
    /// Returns the horizontal gap to the next row, which is the policy's value or distanceNextX
    /// unchanged. Without PolicyCreateHazardsWithCoins, creater.Create() builds the hazards
    /// directly.
    /// </summary>
    private float CreateHazards(HazardCreater creater, float distanceNextX)
    {
        float distance = distanceNextX;
        Transform[] hazards = null;

        if ( m_policyCreateHazardCountBaseLocationType ) {
            // Check runs before any hazard of this row is created. SetPreviousHazard below then
            // records each created hazard's location type.
            m_policyCreateHazardCountBaseLocationType.Check( creater );
        }

        if (m_policyCreateHazards) {
            distance = m_policyCreateHazards.CreateHazards(creater, distanceNextX, out hazards);
        } else {
            hazards = creater.Create();
        }

        if (hazards == null)
        {
            return distance;
        }

        // Fixed hazard position y
        foreach (Transform hazard in hazards)
        {
            Vector2 hazardPos = hazard.position;
            // y lies on a line through the reference point with slope tan(angle). For example,
            // with the reference at (0, 2), an angle of 45° and a hazard at x 4, y = 2 + 4 × 1 =
            // 6.
            hazardPos.y = m_positionHazardUpRef.position.y + (hazardPos.x - m_positionHazardUpRef.position.x) * Mathf.Tan(m_eulerAngleZ * Mathf.Deg2Rad);

            SceneObjectInfo info = hazard.GetComponent<SceneObjectInfo>();
            if ( info ) {
                if ( info.LocationType == SceneObjectLocationType.BOTTOM ) {
                    hazardPos.y -= m_heightUpByDown;
                }

                if ( m_policyCreateHazardCountBaseLocationType ) {
                    // Called for every hazard that has info, in array order, so the last such
                    // hazard of the row is the one recorded.
                    m_policyCreateHazardCountBaseLocationType.SetPreviousHazard( info.LocationType );
                }
            }

            if (hazard.gameObject.CompareTag("CoinMarker"))
            {
                // Coin markers are lowered the same amount as bottom-type hazards.
                hazardPos.y -= m_heightUpByDown;
            }
            else
            {
                // Only non-coin hazards are scaled. Coin markers keep their prefab scale.
                Vector2 scaleHazard = hazard.localScale;
                scaleHazard *= m_scaleHazard;
                hazard.localScale = scaleHazard;
            }

            hazard.position = hazardPos;
        }

        return distance;
    }
}
