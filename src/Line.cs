/*
 * Exposes the world positions of two serialized endpoint transforms, m_from and m_to, as the ends
 * of a line.
 */
using UnityEngine;

public class Line : MonoBehaviour {

    [SerializeField]
    private Transform m_from;

    [SerializeField]
    private Transform m_to;

    public Vector3 From()
    {
        return m_from.position;
    }

    public Vector3 To()
    {
        return m_to.position;
    }
}
