/*
 * Holds an item's ID and name and can place itself under a master object via SetMaster.
 */
using UnityEngine;

public class sjItem : MonoBehaviour
{
    [SerializeField]
    public int ItemID;

    [SerializeField]
    public string ItemName;

    protected GameObject _goMaster;

    // Use this for initialization
    void Start()
    {
    }

    public void SetMaster(GameObject goMaster)
    {
        _goMaster = goMaster;

        transform.parent = _goMaster.transform;
    }
}
