/*
 * Moves a jellyfish up and down between m_moveMin and m_moveMax at m_speed units per second. It
 * turns when its pivot reaches the minimum or when its top, the pivot plus the collider height,
 * reaches the maximum.
 */
using UnityEngine;

public class JellyFish : MonoBehaviour
{
    [SerializeField]
    private float m_moveMin = 0;
    [SerializeField]
    private float m_moveMax = 0;
    private float m_height = 0;


    public eDirection m_curDirection = eDirection.FROM_BOTTOM;
    public float m_speed = 1f;

    public enum eDirection
    {
        FROM_TOP = 0,
        FROM_BOTTOM
    }

    void Start()
    {
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().sortingLayerName = "FGObjects";

            // The height comes from the Collider2D on the renderer's GameObject. Without a
            // renderer it stays 0, and only the pivot is tested against the maximum.
            m_height = GetComponent<Renderer>().GetComponent<Collider2D>().bounds.size.y;
        }


        SetMoveMinAndMax(m_moveMin, m_moveMax);
    }

    public void SetMoveMinAndMax(float min, float max)
    {
        m_moveMin = min;
        m_moveMax = max;
        Vector3 pos = transform.position;

        // A start outside the range is snapped onto the nearest limit and the movement is pointed
        // back inside; FROM_TOP means moving down.
        if (pos.y + m_height >= m_moveMax)
        {
            pos.y = m_moveMax;
            m_curDirection = eDirection.FROM_TOP;
        }
        else if (pos.y <= m_moveMin)
        {
            pos.y = m_moveMin;
            m_curDirection = eDirection.FROM_BOTTOM;
        }

        transform.position = pos;
    }

    void Update()
    {
        if (m_curDirection == eDirection.FROM_TOP)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - m_speed * Time.deltaTime, transform.position.z);

            if (transform.position.y <= m_moveMin)
            {
                m_curDirection = eDirection.FROM_BOTTOM;
            }
        }
        else if (m_curDirection == eDirection.FROM_BOTTOM)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + m_speed * Time.deltaTime, transform.position.z);

            if (transform.position.y + m_height >= m_moveMax)
            {
                m_curDirection = eDirection.FROM_TOP;
            }
        }
    }
}
