/*
 * Calls GetOutOfWater on the character of a Player-tagged object touching the trigger, then
 * latches m_isTriggered so this happens once.
 */
using UnityEngine;

public class TriggerToRun : Trigger {

    void OnTriggerEnter2D(Collider2D collider)
    {
        CheckPlayerToRun( collider.gameObject );
    }
    /// <summary>
    /// Stay also runs the check, so a contact that found no CharacterBase on entry is still handled
    /// while it overlaps.
    /// </summary>
    void OnTriggerStay2D(Collider2D collider)
    {
        CheckPlayerToRun( collider.gameObject );
    }

    void CheckPlayerToRun( GameObject checkObject )
    {
        if ( m_isTriggered ) return;

        if (checkObject.CompareTag("Player"))
        {
            CharacterBase character = checkObject.GetComponentInParent<CharacterBase>();
            if (character)
            {
                character.GetOutOfWater();

                m_isTriggered = true;
            }
        }
    }
}
