using UnityEngine;

/// <summary>
/// Moves with its Target, keeping the distance it had when the target was set; with no target it
/// stays where it is.
/// </summary>
public class Follower : MonoBehaviour
{
    private Transform m_target;
    private Vector3 m_offset;

    public Transform Target
    {
        get { return m_target; }
        set
        {
            m_target = value;
            if (m_target != null)
            {
                m_offset = transform.position - m_target.position;
            }
        }
    }

    void LateUpdate()
    {
        if (m_target != null)
        {
            Vector3 pos = m_target.position + m_offset;
            // Depth is its own, so following the camera does not pull it to the camera's z.
            pos.z = transform.position.z;
            transform.position = pos;
        }
    }
}
