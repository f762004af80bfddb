/*
 * Scales the object on Start so its renderer covers the main orthographic camera's whole view: 2 ×
 * orthographicSize high, and that times aspect wide.
 */
using UnityEngine;

public class FixedToCameraSize : MonoBehaviour {
	
	[SerializeField] Vector2	m_rendererSize;

	void Start () {
    	Renderer render = GetComponent<Renderer>();
    	if(render)
    	{
    		m_rendererSize.x = render.bounds.size.x;
    		m_rendererSize.y = render.bounds.size.y;
    	}
    	FixedCameraSize();
	}

	void FixedCameraSize()
	{
		Camera cam = Camera.main;
		Vector2 scale = transform.localScale;
		// For example, bounds 2 units high and orthographicSize 5 give a view 10 high, so scale.y
		// is multiplied by 5.
		scale.y *= cam.orthographicSize * 2 / m_rendererSize.y;
		scale.x *= cam.orthographicSize * 2* cam.aspect / m_rendererSize.x;
		transform.localScale = scale;
	}

}
