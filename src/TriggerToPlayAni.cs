/*
 * On any trigger or collision contact, plays the Animator state that the SkeletonAnimationsTags
 * table maps to the contact's tag.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TriggerToPlayAni : MonoBehaviour {

    private Animator m_animator;
    [SerializeField] private SkeletonAnimationsTags m_tagAndAnimationName;

    private void Start()
    {
        m_animator = GetComponent<Animator>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Triggering(other.gameObject);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        Triggering(other.gameObject);
    }

    void Triggering(GameObject target)
    {
        // No tag filter applies. An unmatched tag yields the default item's null name.
        m_animator.Play(m_tagAndAnimationName.GetNameBaseTargetTag(target.tag));
    }

}
