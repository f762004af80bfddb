using UnityEngine;

namespace Characters
{
	/// <summary>
	/// What the character carries to stay in the air: a flap pushes it up, DropProp lets the prop go.
	/// </summary>
	public interface FlyBehavior
	{
		void Flap(GameObject gameObject, float flapForce);

		void DropProp();
	}
}
