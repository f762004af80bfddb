using UnityEngine;

/// <summary>
/// Moves the object round an ellipse in its local x/y plane. SpeedEuler is in degrees per second;
/// a negative value turns the other way.
/// </summary>
public class ActionCycleZ : Moving
{
    [SerializeField] private Vector2 m_radius = Vector2.one;
    [SerializeField] private float m_radianInit = 0f;
    [SerializeField] private float m_speedEuler = 90f;

    private float m_radianCurrent = 0f;

    public Vector2 Radius { get { return m_radius; } }
    public float RadianInit { get { return m_radianInit; } }
    /// <summary>
    /// Angle turned since start, not counting RadianInit.
    /// </summary>
    public float RadianCurrent { get { return m_radianCurrent; } }
    public float SpeedEuler { get { return m_speedEuler; } }

    void Update()
    {
        if (!IsMoving)
        {
            return;
        }
        m_radianCurrent += m_speedEuler * Mathf.Deg2Rad * Time.deltaTime;
        float radian = m_radianInit + m_radianCurrent;
        transform.localPosition = new Vector3(m_radius.x * Mathf.Cos(radian), m_radius.y * Mathf.Sin(radian), transform.localPosition.z);
    }
}
