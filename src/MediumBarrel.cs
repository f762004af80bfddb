/*
 * A Barrel that moves up and down between the y values of m_bottomPos and m_topPos. Each OnUpdate
 * runs the base update, then UpdateMoving moves the barrel at m_moveSpeed per second. On reaching
 * a limit it holds still for kWaittingTimeToChangeMoveDirection seconds before reversing. Only y
 * changes; x and z stay put. SetMoveCondition sets the limits, which are both zero until it is
 * called.
 */
using UnityEngine;

public class MediumBarrel : Barrel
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
        base.OnUpdate();

        // Movement is skipped while m_isMovingWithinCharacter is true and IsLoaded() returns
        // false.
        if (m_isMovingWithinCharacter == true && IsLoaded() == false)
            return;

        UpdateMoving();
    }

    void UpdateMoving()
    {
        if (m_curMoveDirection == eMoveDirection.kUp)
        {
            //  움직이지  않아야 하는지 계산
            if (m_needToChangeMoveDirection == false)
            {
                // At m_moveSpeed 2 and a 0.02-second frame the barrel rises 0.04 per frame, so it
                // can overshoot m_topPos.y by up to one step.
                this.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y + ( m_moveSpeed * Time.deltaTime),
                    this.transform.position.z
                );

                // Reaching the top does not reverse the barrel at once; it starts the pause
                // countdown, and movement stops until the countdown runs out.
                if (this.transform.position.y >= m_topPos.y)
                {
                    m_curWaittingTimeToChangeMoveDirection = kWaittingTimeToChangeMoveDirection;
                    m_needToChangeMoveDirection = true;
                }
            }
            else
            {
                m_curWaittingTimeToChangeMoveDirection -= Time.deltaTime;

                // With the default 0.25-second pause and 0.02-second frames, the direction flips
                // on about the 13th frame.
                if (m_curWaittingTimeToChangeMoveDirection <= 0.0f)
                {
                    m_curMoveDirection = eMoveDirection.kDown;
                    m_needToChangeMoveDirection = false;
                }
            }
        }
        else if (m_curMoveDirection == eMoveDirection.kDown)
        {
            //  움직이지  않아야 하는지 계산
            if (m_needToChangeMoveDirection == false)
            {
                this.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y - (m_moveSpeed * Time.deltaTime),
                    this.transform.position.z
                );

                // Mirrors the top check: at or below m_bottomPos.y the barrel pauses before
                // heading up again.
                if (this.transform.position.y <= m_bottomPos.y)
                {
                    m_curWaittingTimeToChangeMoveDirection = kWaittingTimeToChangeMoveDirection;
                    m_needToChangeMoveDirection = true;
                }
            }
            else
            {
                m_curWaittingTimeToChangeMoveDirection -= Time.deltaTime;

                if (m_curWaittingTimeToChangeMoveDirection <= 0.0f)
                {
                    m_curMoveDirection = eMoveDirection.kUp;
                    m_needToChangeMoveDirection = false;
                }
            }
        }
    }
}
