/*
 * Sets the alpha of every child Spine skeleton to m_a and this object's local scale to m_scale,
 * deferred from Start through Invoke.
 */
using UnityEngine;

public class SkeletonAnimationAttribute : MonoBehaviour
{
    [Range(0, 1.0f)]
    [SerializeField] private float m_a;

    [SerializeField]
    private Vector2 m_scale = Vector2.one;

    void Start()
    {
        Invoke("SetAttributeValue", 0);
    }

    private void SetAttributeValue()
    {
        SkeletonAnimation[] spineAnims = GetComponentsInChildren<SkeletonAnimation>();
        foreach(var skeletonAnim in spineAnims)
        {
            // Skeletons not yet built are skipped and keep their alpha.
            if(skeletonAnim.skeleton != null)
            {
                skeletonAnim.skeleton.A = m_a;
            }
        }

        // scale
        transform.localScale = m_scale;
    }
}
