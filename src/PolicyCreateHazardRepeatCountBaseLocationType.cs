using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Room policy that stops too many hazards of the same location type (top, bottom, ...) in a row:
/// once the allowed amount is reached, that type is taken out of the next creater's list.
/// </summary>
public class PolicyCreateHazardRepeatCountBaseLocationType : MonoBehaviour
{
    [SerializeField] private List<eDifficulty> m_targetDifficulties = new List<eDifficulty>();

    private int m_allowedAmount;
    private bool m_hasPrevious;
    private SceneObjectLocationType m_previousType;
    private int m_repeatCount;

    public bool IsTargetDifficulty(eDifficulty difficulty)
    {
        return m_targetDifficulties.Contains(difficulty);
    }

    public void Init(int allowedAmount)
    {
        m_allowedAmount = allowedAmount;
        m_hasPrevious = false;
        m_repeatCount = 0;
    }

    /// <summary>
    /// An allowed amount of 0 or less sets no limit.
    /// </summary>
    public void Check(HazardCreater creater)
    {
        if (m_allowedAmount > 0 && m_hasPrevious && m_repeatCount >= m_allowedAmount)
        {
            HazardCreaterTool.RemoveRatioGameObjectViaLocationType(creater, m_previousType);
        }
    }

    public void SetPreviousHazard(SceneObjectLocationType locationType)
    {
        if (m_hasPrevious && m_previousType == locationType)
        {
            m_repeatCount++;
        }
        else
        {
            m_previousType = locationType;
            m_repeatCount = 1;
            m_hasPrevious = true;
        }
    }
}
