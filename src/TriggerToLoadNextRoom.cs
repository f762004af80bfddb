/*
 * Sets the inherited m_isTriggered latch once, when a Player-tagged object whose CharacterBase is
 * the game controller's current character enters.
 */
using UnityEngine;

/// <summary>
/// Script to trigger to load next room query.
/// </summary>
public class TriggerToLoadNextRoom : Trigger
{
    void Awake()
    {
        m_isTriggered = false;
        // The object deactivates itself on Awake, so it receives no contacts until it is activated
        // again.
        this.gameObject.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player") && !m_isTriggered )
        {
            CharacterBase character = other.gameObject.GetComponentInParent<CharacterBase>();
            if (character == SingletonBehaviour<GameController>.Instance().GetCharacter())
            {
                m_isTriggered = true;
            }
        }
    }
}
