/*
 * Points the attached Canvas at the game camera on Start, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderOnMainCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
        var canvas = GetComponent<Canvas>();
        if(canvas)
        {
            canvas.worldCamera = GameCamera.Instance.Camera;
        }
    }
	
}
