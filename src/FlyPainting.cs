using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A haunted painting that flies about inside its local range. It moves with one of Speeds
/// (x, y in units per second, z in degrees per second of spin) and bounces off the range edges;
/// each bounce ends a cycle. After IntervalChangeSpeed cycles it takes another speed, and after
/// Cycles cycles it drops to the floor until Revive.
/// </summary>
public class FlyPainting : MonoBehaviour
{
    [SerializeField] private MinMax m_rangeX = new MinMax(-4f, 4f);
    [SerializeField] private MinMax m_rangeY = new MinMax(-2f, 2f);
    [SerializeField] private float m_dropSpeed = 6f;

    private int m_cycles;
    private MinMax m_intervalChangeSpeed;
    private List<Vector3> m_speeds = new List<Vector3>();

    private Vector3 m_speed;
    private int m_cyclesDone;
    private int m_cyclesToChange;
    private bool m_isFlying = true;

    public int Cycles { set { m_cycles = value; } }
    public MinMax IntervalChangeSpeed { set { m_intervalChangeSpeed = value; } }
    public List<Vector3> Speeds { set { m_speeds = value; PickSpeed(); } }

    public void Revive()
    {
        m_cyclesDone = 0;
        m_isFlying = true;
        PickSpeed();
    }

    void Update()
    {
        Vector3 pos = transform.localPosition;
        if (!m_isFlying)
        {
            // Falls to the bottom of its range and rests there.
            pos.y = Mathf.Max(m_rangeY.Min, pos.y - m_dropSpeed * Time.deltaTime);
            transform.localPosition = pos;
            return;
        }

        pos.x += m_speed.x * Time.deltaTime;
        pos.y += m_speed.y * Time.deltaTime;
        transform.Rotate(0f, 0f, m_speed.z * Time.deltaTime);

        bool bounced = false;
        if (pos.x < m_rangeX.Min || pos.x > m_rangeX.Max)
        {
            m_speed.x = -m_speed.x;
            pos.x = m_rangeX.Clamp(pos.x);
            bounced = true;
        }
        if (pos.y < m_rangeY.Min || pos.y > m_rangeY.Max)
        {
            m_speed.y = -m_speed.y;
            pos.y = m_rangeY.Clamp(pos.y);
            bounced = true;
        }
        transform.localPosition = pos;

        if (bounced)
        {
            OnCycleEnd();
        }
    }

    void OnCycleEnd()
    {
        m_cyclesDone++;
        if (m_cycles > 0 && m_cyclesDone >= m_cycles)
        {
            m_isFlying = false;
            transform.rotation = Quaternion.identity;
            return;
        }
        if (--m_cyclesToChange <= 0)
        {
            PickSpeed();
        }
    }

    void PickSpeed()
    {
        if (m_speeds != null && m_speeds.Count > 0)
        {
            m_speed = m_speeds[Random.Range(0, m_speeds.Count)];
        }
        m_cyclesToChange = Mathf.Max(1, Random.Range(m_intervalChangeSpeed.MinInt, m_intervalChangeSpeed.MaxInt + 1));
    }
}
