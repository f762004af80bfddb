/*
 * Zooms the camera in once, when the game controller's current character leaves the trigger.
 */
using UnityEngine;

public class TriggerToZoomin : Trigger {

    void Awake()
    {
        m_isTriggered = false;
    }

    /// <summary>
    /// Fires on exit, not entry, so the zoom happens as the player leaves the area.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player") && !m_isTriggered )
        {
            CharacterBase character = other.gameObject.GetComponentInParent<CharacterBase>();
            if (character == SingletonBehaviour<GameController>.Instance().GetCharacter())
            {
                m_isTriggered = true;
                CameraFollow.ZoomIn();
            }
        }
    }
}
