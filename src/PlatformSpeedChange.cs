/*
 * While a Player-tagged object touches this platform, its speed is changed by speedMultiplier
 * through CharacterBase.ChangeSpeed.
 */
using UnityEngine;

public class PlatformSpeedChange : MonoBehaviour {

    public float speedMultiplier;

	// Use this for initialization
	void Start () {
	   
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            other.gameObject.GetComponent<CharacterBase>().ChangeSpeed(speedMultiplier);
        }

    }

    void OnCollisionExit2D(Collision2D other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            // On leaving, the speed is set to 1 rather than to whatever it was before contact.
            other.gameObject.GetComponent<CharacterBase>().ChangeSpeed(1);
        }
    }
}
