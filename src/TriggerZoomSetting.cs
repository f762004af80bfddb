/*
 * A configurable zoom trigger. When the current character leaves, mode chooses whether
 * CameraFollow zooms in or out to kZoomSize over kSmoothTime, and it does so only once per latch.
 */
using UnityEngine;

public class TriggerZoomSetting : Trigger {
    public enum ZoomMode
    {
        ZoomIn,
        ZoomOut
    }

    /// <summary>
    /// Chooses which CameraFollow call runs. It defaults to zooming in.
    /// </summary>
    [SerializeField] public ZoomMode mode = ZoomMode.ZoomIn;
    /// <summary>
    /// The target camera size given to either zoom call, with a default of 5.
    /// </summary>
    [SerializeField] private float kZoomSize = 5f;
    [SerializeField] private float kSmoothTime = 0.5f;

    void Awake()
    {
        m_isTriggered = false;
    }

	void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player") && !m_isTriggered )
        {
            CharacterBase character = other.gameObject.GetComponentInParent<CharacterBase>();
            if (character == SingletonBehaviour<GameController>.Instance().GetCharacter())
            {
                // Latched before the switch, so the zoom fires only once even if the player
                // re-enters and leaves again.
                m_isTriggered = true;
                switch (mode)
                {
                    case ZoomMode.ZoomIn:
                        CameraFollow.ZoomIn(kZoomSize, kSmoothTime);
                        break;
                    case ZoomMode.ZoomOut:
                        CameraFollow.ZoomOut(kZoomSize, kSmoothTime);
                        break;
                }
            }
        }
    }
}
