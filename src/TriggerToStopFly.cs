/*
 * When a Player-tagged object enters, clears the static TriggerToFly.CanFly flag shared by all
 * TriggerToFly instances and stops the character's flight.
 */
using UnityEngine;

public class TriggerToStopFly : MonoBehaviour {

    void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.CompareTag("Player"))
        {
            // Cleared even when no CharacterBase is found.
            TriggerToFly.CanFly = false;
            CharacterBase character = collider.gameObject.GetComponentInParent<CharacterBase>();
            if ( character )
            {
                character.StopFly();
            }
        }
    }
}
