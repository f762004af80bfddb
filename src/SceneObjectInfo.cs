/*
 * Exposes the Inspector-set location type of an object as read-only.
 */
using UnityEngine;

public class SceneObjectInfo : MonoBehaviour {

    [SerializeField]
    private SceneObjectLocationType m_locationType;

    public SceneObjectLocationType LocationType
    {
        get
        {
            return m_locationType;
        }
    }
}
