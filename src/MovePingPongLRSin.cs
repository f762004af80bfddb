/*
 * Swings an object left and right along x around a center point, following a sine curve and
 * pausing at each extreme. A phase grows by m_speedMove radians per second, and x is center.x +
 * sin(phase) × radius. Moving right stops at phase π/2, the rightmost point. After m_timeTurnLeft
 * seconds the object moves left until 3π/2, the leftmost point, where the phase is wrapped back by
 * 2π before the m_timeTurnRight pause. The turn events fire when a pause begins and the will-move
 * events fire when it ends.
 */
using System;
using UnityEngine;

public class MovePingPongLRSin : Moving {

    /// <summary>
    /// Invoke finds the callbacks by these strings, so each one must match a method name below.
    /// </summary>
    const string FUN_NAME_TURN_LFET_OVER = "TurnLeftOver";
    const string FUN_NAME_TURN_RIGHT_OVER = "TurnRightOver";

    /// <summary>
    /// Phases in radians at which sin reaches -1 (the leftmost point) and +1 (the rightmost point).
    /// </summary>
    public const float VALUE_TURN_RIGHT = (float) Math.PI * 3 / 2;
    public const float VALUE_TURN_LEFT = (float) Math.PI / 2;
    public const float VALUE_CICLE = (float) Math.PI * 2;

    enum State {
        MOVE_LEFT,
        MOVE_RIGHT,
        TURN_LEFT,
        TURN_RIGHT,
    }

    [SerializeField] private float m_timeTurnLeft;
    [SerializeField] private float m_timeTurnRight;

    [SerializeField] private float m_speedMove;
    [SerializeField] private float m_radiusMove;

    /// <summary>
    /// Phase angle passed to Mathf.Sin. After the first swing it stays between -π/2 and 3π/2.
    /// </summary>
    private float           m_timeMoved;
    private State           m_state;
    private Vector2         m_positionCenter;

    public event DelegateVV OnTurnLeft;
    public event DelegateVV OnTurnRight;
    public event DelegateVV OnWillMoveLeft;
    public event DelegateVV OnWillMoveRight;

    public float TimeTurnLeft { set { 
            m_timeTurnLeft = value;
        }
    }

    public float TimeTurnRight { 
        set { 
            m_timeTurnRight = value;
        }
    }

    public float SpeedMove { set {
            m_speedMove = value;
        }
    }

    public float RadiusMove { set {
            m_radiusMove = value;
        }
    }

    public Vector2 PositionCenter { set {
            m_positionCenter = value;
        }
    }

	void Awake () {
        m_timeMoved = 0f;
        // Starts at phase 0, the center, heading right. m_positionCenter stays at zero unless
        // PositionCenter is set.
        m_state = State.MOVE_RIGHT;
	}
	
	// Update is called once per frame
	void Update () {
        if (!IsMoving) {
            return;
        }
        // In the turn states the object holds still until the pending Invoke callback switches the
        // state.
        switch (m_state) {
            case State.MOVE_LEFT:
                MoveLeft();
                break;
            case State.MOVE_RIGHT:
                MoveRight();
                break;
            case State.TURN_LEFT:
                break;
            case State.TURN_RIGHT:
                break;
            default:
                break;
        }
    }

    void MoveLeft() {
        m_timeMoved += Time.deltaTime * m_speedMove;
        // Clamping to the turn point stops the object exactly at the extreme instead of
        // overshooting it.
        if (m_timeMoved >= VALUE_TURN_RIGHT) {
            m_timeMoved = VALUE_TURN_RIGHT;
            TurnRight();
        }

        Vector2 pos = m_positionCenter;
        pos.x += Mathf.Sin(m_timeMoved) * m_radiusMove;
        transform.position = pos;
    }

    void TurnRight() {
        m_state = State.TURN_RIGHT;
        // Subtracting 2π leaves sin unchanged (3π/2 becomes -π/2). The next rightward swing can
        // then count up toward π/2 without the position jumping.
        m_timeMoved -= VALUE_CICLE;
        if (OnTurnRight != null) {
            OnTurnRight();
        }
        // TurnRightOver runs after m_timeTurnRight seconds and restores a moving state.
        Invoke(FUN_NAME_TURN_RIGHT_OVER, m_timeTurnRight);
    }

    void MoveRight() {
        m_timeMoved += Time.deltaTime * m_speedMove;
        if (m_timeMoved >= VALUE_TURN_LEFT) {
            m_timeMoved = VALUE_TURN_LEFT;
            TurnLeft();
        }

        Vector2 pos = m_positionCenter;
        pos.x += Mathf.Sin(m_timeMoved) * m_radiusMove;
        transform.position = pos;
    }

    void TurnLeft() {
        m_state = State.TURN_LEFT;
        if (OnTurnLeft != null) {
            OnTurnLeft();
        }
        Invoke(FUN_NAME_TURN_LFET_OVER, m_timeTurnLeft);
    }

    void TurnRightOver() {
        m_state = State.MOVE_RIGHT;
        if (OnWillMoveRight != null) {
            OnWillMoveRight();
        }
    }

    void TurnLeftOver() {
        m_state = State.MOVE_LEFT;
        if (OnWillMoveLeft != null) {
            OnWillMoveLeft();
        }
    }
}
