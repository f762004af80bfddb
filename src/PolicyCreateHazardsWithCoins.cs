using UnityEngine;

/// <summary>
/// Room policy that lays hazard rows and coin rows in turn: after m_hazardRowsPerCoinRow hazard
/// rows the next row is a coin group. Rows never reach past the action-zone end.
/// </summary>
public class PolicyCreateHazardsWithCoins : MonoBehaviour
{
    [SerializeField] private int m_hazardRowsPerCoinRow = 2;

    private float m_endPosition;
    private Direction m_direction;
    private int m_hazardRows;

    public void Init(float actionZoneEndPos, Direction direction)
    {
        m_endPosition = actionZoneEndPos;
        m_direction = direction;
        m_hazardRows = 0;
    }

    /// <summary>
    /// Filters the creater's list to coin groups or to hazards (a list holding only one kind is left
    /// as it is), creates the row and returns the distance to the next row, cut at the zone end.
    /// </summary>
    public float CreateHazards(HazardCreater creater, float distance, out Transform[] hazards)
    {
        bool coinRow = m_hazardRows >= m_hazardRowsPerCoinRow;
        bool hasCoins = false, hasHazards = false;
        RatioGameObjects ratios = creater.GetComponent<RatioGameObjects>();
        foreach (RatioGameObject ratio in ratios.Ratios)
        {
            if (ratio.Target.CompareTag("CoinMarker")) hasCoins = true;
            else hasHazards = true;
        }

        if (coinRow && hasCoins)
        {
            HazardCreaterTool.RemoveRatioGameObjectNOCoinMarkers(creater);
        }
        else if (hasHazards)
        {
            HazardCreaterTool.RemoveRatioGameObjectCoinMarkers(creater);
        }

        hazards = creater.Create();
        bool createdCoins = hazards.Length > 0 && hazards[0].CompareTag("CoinMarker");
        m_hazardRows = createdCoins ? 0 : m_hazardRows + 1;

        float remaining = RemainingDistance(creater.transform.position);
        if (remaining > 0f && distance > remaining)
        {
            return remaining;
        }
        return distance;
    }

    private float RemainingDistance(Vector3 position)
    {
        switch (m_direction)
        {
            case Direction.LEFT: return position.x - m_endPosition;
            case Direction.UP: return m_endPosition - position.y;
            case Direction.DOWN: return position.y - m_endPosition;
            default: return m_endPosition - position.x;
        }
    }
}
