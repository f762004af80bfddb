/*
 * Recomputes the renderer's sorting order every frame from its world Y with the same factor, so
 * the order follows a moving object. Start caches the renderer and transform first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerYUpdate : MonoBehaviour
{
    private Renderer m_renderer;
    private Transform m_transform;

    void Start()
    {
        m_renderer = GetComponent<Renderer>();
        m_transform = transform;
    }

    void Update()
    {
        if (m_renderer)
        {
            m_renderer.sortingOrder = (int)(SortingLayerName.SORTING_ORDER_FACTOR * m_transform.position.y);
        }
    }
}
