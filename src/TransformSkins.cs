using UnityEngine;

/// <summary>
/// For characters whose skins are whole different skeletons: a skin swap gives the
/// SkeletonAnimation another skeleton data asset and rebuilds it. The rebuild drops the animation
/// state's event handlers, so the caller adds its handlers again when ReplaceSkin returns true.
/// </summary>
public class TransformSkins : MonoBehaviour
{
    // One skeleton per skin index; index 0 is the one the prefab starts with.
    [SerializeField] private SkeletonDataAsset[] m_skins;

    private int m_curSkin = 0;

    /// <summary>
    /// Returns false, and changes nothing, for the skin already shown or an index without a
    /// skeleton.
    /// </summary>
    public bool ReplaceSkin(int index)
    {
        if (m_skins == null || index < 0 || index >= m_skins.Length || m_skins[index] == null || index == m_curSkin)
            return false;

        SkeletonAnimation anim = GetComponent<SkeletonAnimation>();
        if (anim == null)
            return false;

        anim.skeletonDataAsset = m_skins[index];
        anim.Reset();
        m_curSkin = index;
        return true;
    }
}
