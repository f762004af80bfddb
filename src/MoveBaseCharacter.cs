/*
 * Moves this object along with the main camera to create a parallax effect. Once started, each
 * frame it shifts by the camera's movement since the previous frame, multiplied by m_ratioMoving,
 * on each axis that is not fixed. Reset stops it, restores the starting local position, and drops
 * the camera so it is found again next time.
 */
using UnityEngine;


public class MoveBaseCharacter : MonoBehaviour, Resettable
{
	[SerializeField] private float m_ratioMoving;
	[SerializeField] private float m_maxMoveX = 0.1f;
	[SerializeField] private bool m_fixedX;
	[SerializeField] private bool m_fixedRightDirection;
	[SerializeField] private bool m_fixedY;
	private Transform m_transform;
	private bool m_start;
	private Vector2   m_lasPosTarget;
	private Transform m_target;
	private Vector2 m_initLocalPos;

	public void Reset()
	{
		m_start = false;
		m_target = null;
		m_transform.localPosition = m_initLocalPos;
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

		// The first frame after starting only records the camera position, so the object does not
		// jump by a stale difference.
		if (m_target == null)
		{
			Camera camera = Camera.main;
			if (camera)
			{
				m_target = camera.transform;
				m_lasPosTarget = m_target.position;
			}
		}
		else
		{
			Vector3 newPos = m_transform.position;
			if (!m_fixedX)
			{
				float moveX = (m_target.position.x - m_lasPosTarget.x) * m_ratioMoving;
				// Clamps each x step to between 0 and m_maxMoveX. With ratio 0.5 and a camera move
				// of 0.4, the step of 0.2 becomes the default cap of 0.1.
				if (m_fixedRightDirection)
				{
					if (moveX < 0)
					{
						moveX = 0;
					}
					else if (moveX > m_maxMoveX)
					{
						moveX = m_maxMoveX;
					}
				}

				newPos.x += moveX;
			}

			if (!m_fixedY)
			{
				newPos.y += (m_target.position.y - m_lasPosTarget.y) * m_ratioMoving;
			}

			m_transform.position = newPos;
			// Storing the camera position every frame keeps each movement incremental.
			m_lasPosTarget = m_target.position;
		}
	}
}
