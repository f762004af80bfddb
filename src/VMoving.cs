using UnityEngine;

/// <summary>
/// Moves the object up and down over m_distance at m_speed, starting from where it stands:
/// FROM_BOTTOM starts at the low end and goes up first, FROM_TOP starts at the high end and goes
/// down first.
/// </summary>
public class VMoving : Moving
{
    public enum eDirection
    {
        FROM_TOP,
        FROM_BOTTOM,
    }

    public eDirection m_direction = eDirection.FROM_BOTTOM;
    public float m_distance = 1f;
    public float m_speed = 1f;

    private Vector3 m_startLocalPos;
    private float m_travelled;

    /// <summary>
    /// Start runs after the spawner has set the fields, so the start position is the placed one.
    /// </summary>
    void Start()
    {
        m_startLocalPos = transform.localPosition;
        m_travelled = 0f;
    }

    void Update()
    {
        if (!IsMoving || m_distance <= 0f)
        {
            return;
        }
        m_travelled += m_speed * Time.deltaTime;
        float offset = Mathf.PingPong(m_travelled, m_distance);
        Vector3 pos = m_startLocalPos;
        pos.y += (m_direction == eDirection.FROM_BOTTOM) ? offset : -offset;
        transform.localPosition = pos;
    }
}
