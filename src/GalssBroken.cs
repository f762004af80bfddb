using UnityEngine;

/// <summary>
/// The main room's glass: it shatters when the player runs through it, and Reset puts it back
/// whole when the player returns to the main room.
/// </summary>
public class GalssBroken : MonoBehaviour
{
    [SerializeField] private GameObject m_glassWhole;
    [SerializeField] private GameObject m_glassBroken;
    [SerializeField] private AudioClip m_soundBreak;

    private bool m_isBroken;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_isBroken || !other.CompareTag("Player"))
        {
            return;
        }
        m_isBroken = true;
        SetBroken(true);
        if (m_soundBreak)
        {
            SingletonBehaviour<AudioManager>.Instance().Play(m_soundBreak, transform);
        }
    }

    public void Reset()
    {
        m_isBroken = false;
        SetBroken(false);
    }

    private void SetBroken(bool broken)
    {
        if (m_glassWhole) m_glassWhole.SetActive(!broken);
        if (m_glassBroken) m_glassBroken.SetActive(broken);
    }
}
