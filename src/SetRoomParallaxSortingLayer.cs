/*
 * Puts every renderer under this object, inactive ones included, on the current near or far
 * parallax sorting layer from SortingLayerName. It does this once on the first Update and again
 * after each Reset. The layer name comes from a shared rotating index, so the result depends on
 * where that index stands at that moment.
 */
using UnityEngine;

public class SetRoomParallaxSortingLayer : MonoBehaviour, Resettable
{
    enum RoomParallaxType
    {
        NEAR,
        FAR
    }

    [SerializeField]
    RoomParallaxType m_roomParallaxType;

    private bool m_isUpdated;

    private void Update()
    {
        if (m_isUpdated) return;

        // This is set before the renderer check, so an object with no renderers also counts as
        // done until Reset.
        m_isUpdated = true;

        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>(true);
        if (renderers == null || renderers.Length < 1)
        {
            return;
        }

        string kSortingLayerName = string.Empty;
        switch (m_roomParallaxType)
        {
            case RoomParallaxType.NEAR:
                kSortingLayerName = SortingLayerName.SortingLayerNameParallaxNear;
                break;
            case RoomParallaxType.FAR:
                kSortingLayerName = SortingLayerName.SortingLayerNameParallaxFar;
                break;
            default:
                return;
        }

        for (int i = 0; i < renderers.Length; i+=1)
        {
            renderers[i].sortingLayerName = kSortingLayerName;
        }
    }

    public void Reset()
    {
        m_isUpdated = false;
    }
}
