/*
 * Holds a coin multiplier, 2 by default, which is set in the Inspector and exposed read-only.
 */
using UnityEngine;

public class SkillDoubleCoin : SkillBase
{
    [SerializeField]
    private int m_multiple = 2;

    public int Multiple
    {
        get { return m_multiple; }
    }
}
