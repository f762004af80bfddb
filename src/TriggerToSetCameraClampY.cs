using UnityEngine;

/// <summary>
/// When the player passes, limits how far the camera may follow up and down, then switches itself
/// off until the room's reset turns it on again.
/// </summary>
public class TriggerToSetCameraClampY : MonoBehaviour
{
    [SerializeField] private float m_minY = 0f;
    [SerializeField] private float m_maxY = 0f;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player") || Camera.main == null)
        {
            return;
        }
        CameraFollow follow = Camera.main.GetComponent<CameraFollow>();
        if (follow)
        {
            follow.SetMinYAndMaxY(m_minY, m_maxY);
        }
        gameObject.SetActive(false);
    }
}
