/*
 * Each frame, OnUpdate runs the EasyBarrel swing first and then UpdateMoving, which shifts the
 * barrel's world y by m_moveSpeed per second. When the barrel reaches or passes the y of the point
 * it is heading for, a countdown starts, and the direction flips only when the countdown ends.
 * SetMoveCondition supplies both points, which otherwise stay at the origin.
 */
using UnityEngine;

/// <summary>
/// A barrel that both swings like EasyBarrel and moves between the y of two set points like
/// MediumBarrel, pausing kWaittingTimeToChangeMoveDirection at each end.
/// </summary>
public class HardBarrel : EasyBarrel
{
    public enum eMoveDirection
    {
        kUp,
        kDown,
    }

    private eMoveDirection  m_curMoveDirection = eMoveDirection.kUp;

    public float            m_moveSpeed = 2.0f;
    private Vector3         m_bottomPos = Vector3.zero;
    private Vector3         m_topPos = Vector3.zero;

    private float           m_curWaittingTimeToChangeMoveDirection = 0.0f;
    public  float           kWaittingTimeToChangeMoveDirection = 0.25f;
    private bool            m_needToChangeMoveDirection = false;

    public void SetMoveDirection(eMoveDirection direction)
    {
        m_curMoveDirection = direction;
    }

    public void SetMoveCondition(Vector3 bottomPos, Vector3 topPos)
    {
        m_bottomPos = bottomPos;
        m_topPos    = topPos;
    }

    protected override void OnUpdate()
    {
        // Swings first (EasyBarrel), then moves.
        base.OnUpdate();

        // When m_isMovingWithinCharacter is set and IsLoaded is false, the vertical movement is
        // skipped but the swing still runs.
        if (m_isMovingWithinCharacter && !IsLoaded())
            return;

        UpdateMoving();
    }

    void UpdateMoving()
    {
        if (m_needToChangeMoveDirection)
        {
            m_curWaittingTimeToChangeMoveDirection -= Time.deltaTime;
            if (m_curWaittingTimeToChangeMoveDirection <= 0.0f)
            {
                m_curMoveDirection = (m_curMoveDirection == eMoveDirection.kUp) ? eMoveDirection.kDown : eMoveDirection.kUp;
                m_needToChangeMoveDirection = false;
            }
            return;
        }

        float step = m_moveSpeed * Time.deltaTime;
        Vector3 pos = transform.position;
        pos.y += (m_curMoveDirection == eMoveDirection.kUp) ? step : -step;
        transform.position = pos;

        // Only y is tested and nothing is clamped, so the barrel can pass an end by up to one
        // step, for example 2 × 0.02 = 0.04 units.
        if ((m_curMoveDirection == eMoveDirection.kUp && pos.y >= m_topPos.y) ||
            (m_curMoveDirection == eMoveDirection.kDown && pos.y <= m_bottomPos.y))
        {
            m_curWaittingTimeToChangeMoveDirection = kWaittingTimeToChangeMoveDirection;
            m_needToChangeMoveDirection = true;
        }
    }
}
