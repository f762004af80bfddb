using UnityEngine;

/// <summary>
/// Flies the object in an arc from OffsetSource to Target (plus OffsetTarget and Offset) over
/// m_duration seconds, then keeps it on that point so it follows the target.
/// </summary>
public class TweenPositionArc : MonoBehaviour
{
    [SerializeField] private float m_duration = 0.8f;
    [SerializeField] private float m_arcHeight = 1.5f;

    private Transform m_target;
    private Vector3 m_offsetSource;
    private Vector3 m_offsetTarget;
    private Vector3 m_offset;
    private float m_time;

    public Transform Target { set { m_target = value; m_time = 0f; } }
    /// <summary>
    /// World position the arc starts from.
    /// </summary>
    public Vector3 OffsetSource { set { m_offsetSource = value; } }
    public Vector3 OffsetTarget { set { m_offsetTarget = value; } }
    public Vector3 Offset { set { m_offset = value; } }

    void LateUpdate()
    {
        if (m_target == null)
        {
            return;
        }
        m_time += Time.deltaTime;
        float t = m_duration > 0f ? Mathf.Clamp01(m_time / m_duration) : 1f;
        Vector3 end = m_target.position + m_offsetTarget + m_offset;
        Vector3 pos = Vector3.Lerp(m_offsetSource, end, t);
        pos.y += m_arcHeight * Mathf.Sin(t * Mathf.PI);
        transform.position = pos;
    }
}
