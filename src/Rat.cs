/*
 * Animates this object being sucked into a Vacuum. Once caught, it slides to a fixed local point
 * under the vacuum while shrinking and spinning, then removes itself.
 */
using UnityEngine;


public class Rat : MonoBehaviour
{
	[SerializeField] private float m_speedMoveDeath = 30;
	[SerializeField] private float m_ratioRotateDeath = 100;
	[SerializeField] private float m_minScalseDeath = 0.5f;
	[SerializeField] private Vector2 m_localPositionDeath = new Vector2(0.69f, 0);
	private Vacuum m_vacuum;
	private float m_ratioScale2LocalPositionX;

	
	private void Update()
	{
		if (m_vacuum)
		{
			transform.localPosition = Vector2.MoveTowards(transform.localPosition, m_localPositionDeath, m_speedMoveDeath*Time.deltaTime);

			if (transform.localScale.x > m_minScalseDeath)
			{
				// Scale is linear in the remaining x distance. Caught at scale 1 and x 2.69, the
				// ratio is (1 - 0.5) / (2.69 - 0.69) = 0.25, so at x 1.69 the scale is 0.75.
				transform.localScale = Vector2.one*(m_minScalseDeath + 
					m_ratioScale2LocalPositionX*(transform.localPosition.x - m_localPositionDeath.x));
				// The clamp keeps the scale from dropping below the minimum.
				if (transform.localScale.x < m_minScalseDeath)
				{
					transform.localScale = new Vector2(m_minScalseDeath, m_minScalseDeath);
				}
			}

			// Spins at m_speedMoveDeath times m_ratioRotateDeath degrees per second, which is 3000
			// with the defaults.
			transform.Rotate(Vector3.forward, m_speedMoveDeath * Time.deltaTime * m_ratioRotateDeath);

			// MoveTowards lands exactly on the target, so this check succeeds on the frame of
			// arrival.
			if (Mathf.Abs(transform.localPosition.x - m_localPositionDeath.x) < 0.0001f)
			{
				m_vacuum.GhostFlee();
				m_vacuum.EatGhost();
				Destroy(gameObject);
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{

		if (other.CompareTag("Vacuum"))                              
		{
			// Only the first vacuum touched catches the object; later contacts are ignored.
			if (m_vacuum == null)
			{
				m_vacuum = other.GetComponent<Vacuum>();              
				if(m_vacuum)
				{
					// Touching a vacuum catches this object and attaches it to the vacuum; the
					// movement in Update then pulls it in, and flees and eats at the death point.
					m_vacuum.CatchGhost();                               
					// Keeping the world position changes localPosition into the vacuum's space.
					// The ratio below must therefore be computed after reparenting.
					transform.SetParent(m_vacuum.transform, true);
					m_ratioScale2LocalPositionX = (transform.localScale.x - m_minScalseDeath) /
						(transform.localPosition.x - m_localPositionDeath.x);
				}
			}
		}
	}
}
