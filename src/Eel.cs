/*
 * Moves its renderer, if any, onto the FGObjects sorting layer at start.
 */
using UnityEngine;

public class Eel : MonoBehaviour
{
	public Eel()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		if (GetComponent<Renderer>()) {
			GetComponent<Renderer> ().sortingLayerName = "FGObjects";
		}
	}
}
