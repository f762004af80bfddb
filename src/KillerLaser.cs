using UnityEngine;

/// <summary>
/// A laser beam that kills on contact. PreDestroy switches the beam off at once (collider,
/// renderers) and removes it shortly after, as when a skill breaks it.
/// </summary>
public class KillerLaser : Killer
{
    [SerializeField] private GameObject m_vfxDestroy;
    [SerializeField] private float m_destroyDelay = 0.2f;

    public void PreDestroy()
    {
        foreach (Collider2D collider in GetComponentsInChildren<Collider2D>())
        {
            collider.enabled = false;
        }
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = false;
        }
        if (m_vfxDestroy)
        {
            Helper.LoadVFX(m_vfxDestroy, transform.position);
        }
        Destroy(gameObject, m_destroyDelay);
    }
}
