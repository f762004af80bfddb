/*
 * Sets up a bee's Moving2D by type. Left and right movers are placed at one end of RangeX, with x
 * speed pointing the other way, and held still. When Moving2D reports the ping-pong point, they
 * are snapped to the far end and stopped again, and a queen child dashes. At Start it wires a
 * child BeeQueen to the child UpdateFaceDirection, puts the queen in Idle and flips the facing to
 * match the type.
 */
using UnityEngine;

public class BeeSettings : MonoBehaviour, Moving2DMessageListener
{
    public enum eBeeType
    {
        MOVING_LEFT,

        MOVING_RIGHT,

        MOVING_PINGPONG,

        MOVING_ROTATION
    }

    [SerializeField]
    private eBeeType m_beeType;

    [SerializeField]
    private Moving2D m_moving;

    private UpdateFaceDirection m_direcion;

    private BeeQueen m_beeQueen;

    private void Awake()
    {
        // Runs in Awake so the bee is placed and stopped before any Start or Update.
        resetMoving();
    }

    private void Start()
    {
        m_direcion = GetComponentInChildren<UpdateFaceDirection>();
        m_beeQueen = GetComponentInChildren<BeeQueen>();
        if (m_direcion)
        {
            if (m_beeQueen)
            {
                m_beeQueen.Idle();
                m_direcion.OnChangeDirection += m_beeQueen.OnChangeDirection;
            }
            // Flips once so MOVING_LEFT faces left and MOVING_RIGHT faces right; ping-pong and
            // rotation types keep their facing.
            if ((m_beeType == eBeeType.MOVING_LEFT && !m_direcion.IsFaceLeft)
               || (m_beeType == eBeeType.MOVING_RIGHT && m_direcion.IsFaceLeft))
            {
                m_direcion.ChangeDirection();
            }
        }
    }

    private void resetMoving()
    {
        if (m_moving == null) return;
        var pos = (Vector2)m_moving.transform.localPosition;
        if (m_beeType == eBeeType.MOVING_RIGHT)
        {
            pos.x = m_moving.RangeX.Min;
            var speed = m_moving.Speed;
            // Abs fixes the sign whatever the inspector holds: -3 becomes 3 here and -3 for
            // MOVING_LEFT.
            speed.x = Mathf.Abs(speed.x);
            m_moving.Speed = speed;
        }
        else if (m_beeType == eBeeType.MOVING_LEFT)
        {
            pos.x = m_moving.RangeX.Max;
            var speed = m_moving.Speed;
            speed.x = -Mathf.Abs(speed.x);
            m_moving.Speed = speed;
        }
        m_moving.transform.localPosition = pos;
        m_moving.IsMoving = false;
    }
    
    // Called by Moving2D
    public void OnMovingToPingPongPoint(GameObject sender)
    {
        if (m_moving == null) return;

        Vector2 pos = m_moving.transform.localPosition;
        // Snaps to the end opposite the start that resetMoving chose.
        if (m_beeType == eBeeType.MOVING_RIGHT)
        {
            pos.x = m_moving.RangeX.Max;
        }
        else if (m_beeType == eBeeType.MOVING_LEFT)
        {
            pos.x = m_moving.RangeX.Min;
        }
        m_moving.transform.localPosition = pos;
        m_moving.IsMoving = false;

        if(m_beeQueen) m_beeQueen.Dashing();
    }
}
