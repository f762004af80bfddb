/*
 * Jumps with an upward impulse scaled by mass, so any body gains the same upward speed.
 */
using UnityEngine;
using Characters;

namespace Characters
{
	public class JumpBase : JumpBehavior
	{
		public void Jump(GameObject gameObject, float jumpForce) {
			
			gameObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * jumpForce * gameObject.GetComponent<Rigidbody2D>().mass, ForceMode2D.Impulse);
		}
	}
}
