/*
 * Plain flap behaviour: it clears the body's vertical velocity and then pushes upward, so each
 * flap gives the same lift whether the body is rising or falling.
 */
using UnityEngine;
using Characters;

namespace Characters
{
	public class FlyBase : FlyBehavior
	{

		public void Flap(GameObject gameObject, float flapForce) {

			var vel  = gameObject.GetComponent<Rigidbody2D>().velocity;
			vel.y	 = 0;
			gameObject.GetComponent<Rigidbody2D>().velocity = vel;
			gameObject.GetComponent<Rigidbody2D>().AddForce(Vector3.up * flapForce);
		}

		public void DropProp() {
		}
	}
}
