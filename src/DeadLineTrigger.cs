/*
 * Forwards any Player-tagged collider entering this trigger to the active room's OnCrossDeadLine,
 * doing nothing when no room is active.
 */
using UnityEngine;

public class DeadLineTrigger : MonoBehaviour
{
	void Awake ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			Room	room = SingletonBehaviour<GameController>.Instance().GetActiveRoom();

			if(room)
			{
				room.OnCrossDeadLine(other);
			}
		}
	}
}
