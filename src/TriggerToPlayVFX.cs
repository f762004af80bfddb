/*
 * On each collision, spawns a copy of m_vfx at the first contact point shifted by offset. It puts
 * the copy on the FGVFX sorting layer, starts its particle system, and destroys it after
 * delayUntilDestroy seconds.
 */
using UnityEngine;

public class TriggerToPlayVFX : MonoBehaviour
{
    [SerializeField] private GameObject m_vfx;
    [SerializeField] private float delayUntilDestroy;
    [SerializeField] private Vector2 offset;

    public virtual void OnCollisionEnter2D(Collision2D other)
    {
        ContactPoint2D fp = other.contacts[0];

        if ( m_vfx != null )
        {
            GameObject vfx = Instantiate(m_vfx);
            if (vfx != null) 
            {
                // For example, a contact at (2, 3) with an offset of (0, 0.5) places the effect at
                // (2, 3.5).
                Vector2 position = new Vector2(fp.point.x + offset.x, fp.point.y + offset.y);
                vfx.transform.position = position;
                // The prefab root must carry both a Renderer and a ParticleSystem for these
                // GetComponent calls.
                vfx.GetComponent<Renderer>().sortingLayerName = "FGVFX";
                vfx.GetComponent<ParticleSystem>().Play();
                Destroy(vfx, delayUntilDestroy);
            }
            
        }
    }
}
