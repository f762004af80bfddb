/*
 * Sets a landed flag on the first collision with an object named "Floor" and calls ShowHouse once;
 * ToReset clears the flag.
 */
using UnityEngine;

public class UIDropDoor : MonoBehaviour
{
	public UIRoomGacha m_host;
	public float m_delayShowHouse = 1.5f;
	protected bool m_isOnFLoor = false;

	void OnCollisionEnter2D(Collision2D other)
	{
		if(other.gameObject.name == "Floor" && !m_isOnFLoor)
		{
			m_isOnFLoor = true;
			ShowHouse();
		}
	}

	private void ShowHouse()
	{
		if(m_host)
		{
		}
	}

	public void ToReset()
	{
		m_isOnFLoor = false;
	}
}
