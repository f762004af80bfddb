/*
 * Applies a sorting layer and stacked sorting orders to renderers. The component caches its
 * renderers in Start, inactive ones included, and applies its own layer then. The static helpers
 * act on the active renderers of any transform. ExecuteInEditMode makes Start run in the editor as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour
{
	public	string	m_sortLayerName	=	"Player";
	public	int		m_sortOrder		=	1;
    private Renderer[] m_rendererArray;
	
	void Start ()
    {
        m_rendererArray = GetComponentsInChildren<Renderer>(true);
        SetLayer();
	}

    public void SetLayer()
    {
        SetLayer(m_sortLayerName);
    }

    /// <summary>
    /// Each cached renderer gets the layer and the order m_sortOrder plus its index, so m_sortOrder
    /// 1 with three renderers gives 1, 2 and 3. Before Start fills the cache, this does nothing.
    /// </summary>
    public void SetLayer(string sortLayerName)
    {
        if (m_rendererArray != null)
        {
            for (int i = 0; i < m_rendererArray.Length; i++)
            {
                Renderer renderer = m_rendererArray[i];
                renderer.sortingLayerName = sortLayerName;
                renderer.sortingOrder = m_sortOrder + i;
            }
        }
    }

    /// <summary>
    /// Only active renderers are found here, and their orders start at 1 whatever any component
    /// holds.
    /// </summary>
    public static void SetLayer(Transform kParent, string sortLayerName)
    {
        Renderer[] rendererArray = kParent.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < rendererArray.Length; i++)
        {
            Renderer renderer = rendererArray[i];
            renderer.sortingLayerName = sortLayerName;
            renderer.sortingOrder = i + 1;
        }
    }

    public static void UpgradeLayer(Transform kParent, int iLevel)
    {
        Renderer[] rendererArray = kParent.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < rendererArray.Length; i++)
        {
            Renderer renderer = rendererArray[i];
            renderer.sortingLayerName = renderer.sortingLayerName;
        }
    }

    /// <summary>
    /// Shifts each active renderer's current order by orderDelta, which keeps their relative
    /// stacking; orders 3 and 5 with delta -2 become 1 and 3.
    /// </summary>
    public static void UpgradeSortingOrder(Transform kParent, int orderDelta)
    {
        Renderer[] rendererArray = kParent.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < rendererArray.Length; i++)
        {
            Renderer renderer = rendererArray[i];
            renderer.sortingOrder = renderer.sortingOrder + orderDelta;
        }
    }
}
