/*
 * A component whose Show method only writes a debug log message.
 */
using UnityEngine;

public class KTPlayController : MonoBehaviour {

	public void Show()
	{
		Debug.Log("KTPlayController, Show");
	}
}
