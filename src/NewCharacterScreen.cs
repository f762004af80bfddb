/*
 * Fills a new-character result panel from CharacterManager data. A caller passes the character id
 * to SetChaid, which triggers _refresh; there is no Start, so the panel is filled only through
 * that call. OnClick destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewCharacterScreen : MonoBehaviour
{
    int _chaid = 0;

    [SerializeField]
    Text m_textResultTitle;
    [SerializeField]
    Image m_imageItem;
    [SerializeField]
    Text m_textItemName;

    public void SetChaid(int chaid)
    {
        _chaid = chaid;
        _refresh();
    }

    public void OnClick()
    {
        Destroy(gameObject);
    }

    void _refresh()
    {
        var info = Singleton<CharacterManager>.Instance().GetCharacterInfo(_chaid);
        // An unknown id leaves the title, image and labels as they were.
        if (info == null)
        {
            return;
        }

        m_textResultTitle.text = "NEW CHARACTER";

        // Loads the sprite from the Resources path in m_uiTexture; if it is missing, the cast
        // yields null and the Image falls back to its own sprite.
        m_imageItem.overrideSprite = Resources.Load(info.m_uiTexture, typeof(Sprite)) as Sprite;
        m_textItemName.text = info.m_name;

        var skillNameTransform = transform.FindChild("Skills/TextSkillName");
        var skillDescTransform = transform.FindChild("Skills/TextSkillDesc");

        // Skill name and description are only set when both labels exist; the level label is
        // optional within that.
        if (skillNameTransform != null && skillDescTransform != null)
        {
            var skillNameText = skillNameTransform.GetComponent<Text>();
            if (skillNameText != null)
            {
                skillNameText.text = Singleton<CharacterManager>.Instance().GetCharacterInfo(_chaid)._skillName;
            }

            var skillDescText = skillDescTransform.GetComponent<Text>();
            if (skillDescText != null)
            {
                skillDescText.text = Singleton<CharacterManager>.Instance().GetCharacterInfo(_chaid)._skillDesc;
            }

            var skillLevelTransform = transform.FindChild("Skills/TextSkillLevel");
            if (skillLevelTransform != null)
            {
                var skillLevelText = skillLevelTransform.GetComponent<Text>();
                if (skillLevelText != null)
                {
                    skillLevelText.text = Singleton<CharacterManager>.Instance().GetSkillLevel(_chaid).ToString();
                }
            }
        }
    }
}
