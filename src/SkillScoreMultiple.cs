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
            float multiple;
            if (TryGetSkillLevelValue("Multiple", out multiple))
            {
                return (int)multiple;
            }
            return m_appendMultiple;
        }
    }
}
