/*
 * Use forwards to the virtual OnUse, which subclasses override to apply their effect; the base
 * version does nothing.
 */
using UnityEngine;

public class sjPowerup : MonoBehaviour {
    [SerializeField] public int PowerupID;
    [SerializeField] public string PowerupName;

	// Use this for initialization
	void Start () {
	
	}

    public void Use(GameObject goUser)
    {
        OnUse(goUser);
    }

    protected virtual void OnUse(GameObject goUser) {
       
    }
}
