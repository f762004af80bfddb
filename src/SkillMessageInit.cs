/*
 * Fills a skill panel for one character: it looks up the character's info in CharacterManager,
 * loads the sprite named by m_uiTexture from Resources into the image, and shows the skill name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillMessageInit : MonoBehaviour
{

    [SerializeField]
    private Image m_image;

    [SerializeField]
    private Text m_text;

    [SerializeField]
    private Text m_skillText;

    public void Init(int CharacterID)
    {
        CharacterManager.CharacterInfo characterInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(CharacterID);

        // Nothing changes if the id is unknown or either reference is unassigned.
        if (characterInfo != null && m_image && m_skillText)
        {
            // overrideSprite changes the displayed sprite without replacing the assigned one; a
            // path that names no Sprite gives null.
            m_image.overrideSprite = Resources.Load(characterInfo.m_uiTexture, typeof(Sprite)) as Sprite;
            string skillText = characterInfo._skillName;
            m_skillText.text = skillText.ToString();
        }
        
    }
}
