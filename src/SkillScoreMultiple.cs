using UnityEngine;

/// <summary>
/// Adds to the score multiplier while this character runs; the skill level's "Multiple" overrides
/// the inspector value. The adding happens in the code that reads AppendMultiple.
/// </summary>
public class SkillScoreMultiple : SkillBase
{
    [SerializeField]
    private int m_appendMultiple = 1;

    public int AppendMultiple
    {
        get
        {
            CharacterBase host = GetComponent<CharacterBase>();
            CharacterManager.CharacterSkill.SkillLevel skillLv = host != null ? host.GetSkillLevelInfo() : null;
            float multiple;
            if (skillLv != null && skillLv.m_skillAttributes != null && skillLv.m_skillAttributes.TryGetValue("Multiple", out multiple))
            {
                return (int)multiple;
            }
            return m_appendMultiple;
        }
    }
}
