/*
 * At Start, sets the layer and order on this object's renderer. It then gives every active
 * renderer from GetComponentsInChildren the layer and the order m_sortOrder + 1. The static helper
 * numbers a transform's active renderers from 1 in hierarchy order.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
	public	string	m_sortLayerName	= "Player";
	public	int		m_sortOrder	= 1;
	private Renderer[] m_rendererArray;

	// Use this for initialization
	void Start()
	{
		Renderer kRenderer = GetComponent<Renderer>();
		if ( kRenderer )
		{
			kRenderer.sortingLayerName = m_sortLayerName;
			kRenderer.sortingOrder = m_sortOrder;
		}

		m_rendererArray = GetComponentsInChildren<Renderer>();

		for(int i = 0; i < m_rendererArray.Length; i++)
		{
			Renderer renderer = m_rendererArray[i];
			renderer.sortingLayerName = m_sortLayerName;
			renderer.sortingOrder = m_sortOrder + 1 ;
		}
	}

	public static void SetSortingLayer(Transform kParent, string sortLayerName)
	{
		Renderer[] rendererArray = kParent.GetComponentsInChildren<Renderer>();

		for(int i = 0; i < rendererArray.Length; i++)
		{
			Renderer renderer = rendererArray[i];
			renderer.sortingLayerName = sortLayerName;
			renderer.sortingOrder = i + 1;
		}
	}
}
