/*
 * Zooms the camera out once, using the serialized size and smoothing time, when the game
 * controller's current character leaves the trigger.
 */
using UnityEngine;

public class TriggerToZoomout : Trigger {

    /// <summary>
    /// Both values are passed straight to CameraFollow.ZoomOut and can be tuned per instance in the
    /// inspector.
    /// </summary>
    [SerializeField] private float kCameraZoomOutSize = 4.8f;
    [SerializeField] private float kCameraZoomOutSmoothTime = 0.5f;

    void Awake()
    {
        m_isTriggered = false;
    }
    
    /// <summary>
    /// Acts on exit. The latch keeps a second exit from zooming again.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player") && !m_isTriggered )
        {
            CharacterBase character = other.gameObject.GetComponentInParent<CharacterBase>();
            if (character == SingletonBehaviour<GameController>.Instance().GetCharacter())
            {
                m_isTriggered = true;
                CameraFollow.ZoomOut(kCameraZoomOutSize, kCameraZoomOutSmoothTime);
            }
        }
    }
}
