/*
 * When the player enters, turns off slow fall on the linked TriggerToFall. It points any active
 * god mode, from either SkillGodMode or GodModeBase, to the right, and detaches the character's
 * umbrella.
 */
using UnityEngine;
using Characters;

public class TriggerToStopFall : MonoBehaviour {

    [SerializeField] float m_speedFall;
    [SerializeField] TriggerToFall m_triggerToFall;

    void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.CompareTag("Player"))
        {
            if (m_triggerToFall != null) 
            {
                // Runs before the character lookup, so slow fall is disabled even when no
                // CharacterBase is found.
                m_triggerToFall.CanSlowFall = false;
            }
            CharacterBase character = collider.gameObject.GetComponentInParent<CharacterBase>();
            if ( character == null ) return;

            // The two god-mode components are checked independently, and each one that is active
            // is turned right.
            SkillGodMode god = character.GetComponent<SkillGodMode>();
            if ( god && god.IsGod )
            {
                god.SetDirection(Vector3.right);
            }
            GodModeBase legendGod = character.GetComponent<GodModeBase>();
            if ( legendGod && legendGod.IsGod() )
            {
                legendGod.SetDirection(Vector3.right);
            }

            if ( character != null )
            {
                character.DetachUmbrella();
            }
        }
    }
}
