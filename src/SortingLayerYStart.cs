/*
 * Sets the renderer's sorting order once at Start from its world Y, so objects placed higher get
 * higher orders and draw in front.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerYStart : MonoBehaviour
{
	void Start ()
    {
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().sortingOrder = (int)(SortingLayerName.SORTING_ORDER_FACTOR * transform.position.y);
        }
	}
}
