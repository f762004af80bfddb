/*
 * A powerup that, when used by a character, makes its Rigidbody2D kinematic and scales its speed
 * by SpeedMultiplier for Duration seconds. It then restores both and destroys itself. Used by
 * anything without a CharacterBase, it is destroyed at once.
 */
using UnityEngine;

public class sjFastForward : sjPowerup {

    [SerializeField] public float Duration;
    [SerializeField] public float SpeedMultiplier;

    private float timer;
    private CharacterBase _target;
	// Use this for initialization
	void Start () {
       
	}
	
	// Update is called once per frame
	void Update () {
	    
	    // The timer is zero until OnUse sets it, so Update does nothing before use.
	    if(timer > 0)
        {
            timer -= Time.deltaTime;

            if(timer <= 0)
            {
                // Restores non-kinematic physics and speed 1, not the values the character had
                // before use.
                _target.GetComponent<Rigidbody2D>().isKinematic = false;
                _target.ChangeSpeed(1);
                Destroy(gameObject);
            }
        }
	}

    protected override void OnUse(GameObject goUser) {
        CharacterBase cBase = goUser.GetComponent<CharacterBase>();
        if(cBase)
        {
            cBase.GetComponent<Rigidbody2D>().isKinematic = true;
            cBase.ChangeSpeed(SpeedMultiplier);
            _target = cBase;
            timer = Duration;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
