using UnityEngine;

namespace Characters
{
	/// <summary>
	/// How the character leaves the ground when it jumps.
	/// </summary>
	public interface JumpBehavior
	{
		void Jump(GameObject gameObject, float jumpForce);
	}
}
