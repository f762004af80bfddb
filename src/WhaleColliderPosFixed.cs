using UnityEngine;

/// <summary>
/// Pins this object to its starting local position every frame, whatever its parent does.
/// </summary>
public class WhaleColliderPosFixed : MonoBehaviour
{
    private Vector3 initPos;

	// Use this for initialization
	void Start ()
    {
        initPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
    {
        transform.localPosition = initPos;
	}
}
