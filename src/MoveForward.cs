/*
 * Once started, moves the object to the right along world x at kMoveSpeed units per second. Reset
 * returns it to its starting local position and stops it.
 */
using UnityEngine;


public class MoveForward : MonoBehaviour, Resettable
{
	[SerializeField] private float kMoveSpeed = 5f;
    [SerializeField] private float kMaxDistance;

	private Transform m_transform;
	private Vector2 m_initLocalPos;
	private bool m_start;
    private float m_curDistance;
	
	public void Reset()
	{
		m_transform.localPosition = m_initLocalPos;
		m_start = false;
	    m_curDistance = 0;
	}
	
	private void Awake()
	{
		m_transform = transform;
		m_initLocalPos = m_transform.localPosition;
	}
	
	public void StartMoving(bool move)
	{
		m_start = move;
	}

	private void Update()
	{
		if (!m_start)
		{
			return;
		}

	    float moveLenth = kMoveSpeed*Time.deltaTime;
        m_transform.position = new Vector2(m_transform.position.x + moveLenth, m_transform.position.y);
	    // A kMaxDistance of zero or less means no limit. Otherwise movement stops on the frame the
	    // accumulated distance reaches the limit, including that frame's step.
	    if (kMaxDistance > 0)
	    {
	        m_curDistance += moveLenth;
	        if (m_curDistance >= kMaxDistance)
            {
                m_start = false;
            }
	    }
    }
}
