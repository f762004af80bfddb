/*
 * SkeletonAnimationsTags is a serialized table that maps a tag to an animation name and a sound.
 * TriggerToPlaySkeletonAni looks up the contact's tag on every trigger or collision. It queues the
 * matching animation on the SkeletonAnimation and plays the matching sound through the
 * AudioManager singleton. The Animator-based trigger scripts reuse the same table through
 * GetNameBaseTargetTag.
 */
using UnityEngine;

[System.Serializable]
public struct SkeletonAnimationsTags
{
    [System.Serializable]
    public struct Item
    {
        public string m_tag;
        public string m_animationName;
        public AudioClip m_sound;
    }

    [SerializeField] private Item[] m_items;

    /// <summary>
    /// Linear scan in which the first match wins, so with duplicate tags the earlier entry is used.
    /// When nothing matches it returns a default Item whose name and clip are null, and callers
    /// test for that.
    /// </summary>
    public Item GetTargetItem(string tag)
    {
        foreach ( Item item in m_items )
        {
            if ( item.m_tag.Equals(tag) ) return item;
        }

        return new Item();
    }

    /// <summary>
    /// The animation name for a tag, or null when no entry matches.
    /// </summary>
    public string GetNameBaseTargetTag(string tag)
    {
        return GetTargetItem(tag).m_animationName;
    }
}

[RequireComponent(typeof(SkeletonAnimation))]
public class TriggerToPlaySkeletonAni : MonoBehaviour {

    private SkeletonAnimation m_animator;
    [SerializeField] private SkeletonAnimationsTags m_tagAndAnimationName;

    private void Start()
    {
        m_animator = GetComponent<SkeletonAnimation>();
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
        if ( target == null ) return;

        SkeletonAnimationsTags.Item item_infor = m_tagAndAnimationName.GetTargetItem( target.tag );
        
        // 播放動畫
        if ( item_infor.m_animationName != null )
        {
            // Queued on track 1 without looping and with zero delay after whatever that track is
            // already playing.
            m_animator.state.AddAnimation(1, item_infor.m_animationName, false, 0);
        }

        // 播放聲音
        if( item_infor.m_sound)
        {
            SingletonBehaviour<AudioManager>.Instance().Play(item_infor.m_sound, this.transform);
        }

    }
}
