using UnityEngine;

/// <summary>
/// Once per reset, when the player enters, moves the camera's follow offset to the set values.
/// </summary>
public class TriggerToCameraMotion : Trigger
{
    [SerializeField] private float m_offsetX = 0.125f;
    [SerializeField] private float m_offsetY = 0f;
    [SerializeField] private float m_smoothTime = 0.5f;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_isTriggered || !other.CompareTag("Player"))
        {
            return;
        }
        m_isTriggered = true;
        CameraFollow.SetOffset(m_offsetX, m_offsetY, m_smoothTime);
    }
}
