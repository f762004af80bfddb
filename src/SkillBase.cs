/*
 * Shared base for character skills. It supplies a lookup of the host's per-level skill attributes,
 * a default room filter that accepts every room, empty layer hooks for subclasses, and the
 * backlight pair: CreateVfxBG shows a scaled background and an emotion icon over the character and
 * then calls ModifyLayer, while EndVfxBG hides both and calls RevertLayer.
 */
using UnityEngine;

public class SkillBase : MonoBehaviour {
    protected GameObject m_vfxBg;
    [SerializeField]
    protected float m_skillBGMaxAlpha;

    protected CharacterEmotion m_emotionIcon;

    /// <summary>
    /// The character's current skill level value for key (Xml/Characters); false when it has none.
    /// </summary>
    protected bool TryGetSkillLevelValue(string key, out float value)
    {
        // The out value is 0 whenever the method returns false: no CharacterBase, no level info,
        // no attribute table, or a missing key.
        value = 0f;
        CharacterBase host = GetComponent<CharacterBase>();
        CharacterManager.CharacterSkill.SkillLevel skillLv = host != null ? host.GetSkillLevelInfo() : null;
        return skillLv != null && skillLv.m_skillAttributes != null && skillLv.m_skillAttributes.TryGetValue(key, out value);
    }

    // 是否在当前页面下技能有效
    public virtual bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        return true;
    }

    // change the layer while the skill is running
    protected virtual void ModifyLayer()
    {
        
    }

    protected virtual void RevertLayer()
    {

    }

    // 生成技能背光
    protected virtual void CreateVfxBG(float scaleRatio)
    {
        // The backlight is created once and reused; only the first creation parents it, sizes it
        // and starts its fade-in, while later calls just reactivate it.
        if (m_vfxBg == null)
        {
            m_vfxBg = Instantiate(Resources.Load("SceneObjects/Skills/SkillBg")) as GameObject;
            if (m_vfxBg)
            {
                m_vfxBg.transform.SetParent(this.transform);
                m_vfxBg.transform.localPosition = Vector3.zero;
                // Base size is 20 times the prefab scale, then multiplied by scaleRatio, so a
                // ratio of 1.5 gives a scale of 30.
                m_vfxBg.transform.localScale = Vector3.one * 20;
                m_vfxBg.transform.localScale *= scaleRatio;

                FadeInOut tFade = m_vfxBg.GetComponent<FadeInOut>();
                if (tFade)
                {
                    tFade.Show(m_skillBGMaxAlpha);
                }
            }
        }

        m_vfxBg.SetActive(true);

        CharacterBase character = GetComponent<CharacterBase>();
        if (character == null)
        {
            character = GetComponentInParent<CharacterBase>();
        }
        if (character != null)
        {
            CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetCharacterInfo(character.GetCharacterID());
            GameObject tObjRes = Resources.Load("SceneObjects/Skills/CharacterEmotion") as GameObject;
            if (tObjRes != null)
            {
                GameObject tVIObj = GameObject.Instantiate(tObjRes) as GameObject;
                if (tVIObj != null)
                {
                    // SetParent keeps world scale by default, which would change the icon's local
                    // scale under a scaled character, so the prefab's local scale is reapplied
                    // after parenting.
                    Vector3 tObjLScale = tVIObj.transform.localScale;
                    tVIObj.transform.SetParent(character.transform);
                    tVIObj.transform.localScale = tObjLScale;
                    Vector2 v = new Vector2(character.Render.bounds.max.x, character.Render.bounds.max.y + 0.5f);
                    tVIObj.transform.localPosition = new Vector3(1.5f,3f, 0);
                    
                    // 放一个表情动画
                    m_emotionIcon = tVIObj.GetComponent<CharacterEmotion>();
                    if (m_emotionIcon)
                        m_emotionIcon.Init(character.GetCharacterID());
                }
            }
            

            // 修改层级
            ModifyLayer();
        }
    }

    protected void EndVfxBG()
    {
        if (m_vfxBg)
        {
            FadeInOut tFade = m_vfxBg.GetComponent<FadeInOut>();
            if (tFade)
            {
                tFade.Hide();
            }

            m_vfxBg.SetActive(false);

            // RevertLayer runs only if the backlight exists, matching the ModifyLayer call made in
            // CreateVfxBG.
            RevertLayer();
        }

        if (m_emotionIcon)
        {
            m_emotionIcon.DestroySelf();
        }
    }

}
