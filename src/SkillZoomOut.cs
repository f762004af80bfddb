using UnityEngine;

/// <summary>
/// The character shrinks a step with every room it enters, until it reaches its smallest size
/// after m_roomCount rooms.
/// </summary>
public class SkillZoomOut : SkillBase
{
    // Scale of the smallest size, relative to the start size.
    public float m_minScaleRatio = 0.5f;
    // Rooms needed to get from full size to the smallest; the skill level's "Count" overrides it.
    public int m_roomCount = 5;
    // Scale change per second while shrinking to the new step.
    public float m_shrinkSpeed = 0.5f;

    protected int m_counter = 0;
    protected Vector3 m_origScale;
    protected float m_targetRatio = 1.0f;
    protected float m_curRatio = 1.0f;

    public bool IsSmallestSize { get { return m_counter >= m_roomCount; } }

    void Start()
    {
        m_origScale = transform.localScale;
        float count;
        if (TryGetSkillLevelValue("Count", out count))
        {
            m_roomCount = Mathf.Max(1, (int)count);
        }
    }

    public void CountRoom()
    {
        if (IsSmallestSize)
            return;

        m_counter++;
        m_targetRatio = Mathf.Lerp(1.0f, m_minScaleRatio, (float)m_counter / m_roomCount);
    }

    void Update()
    {
        if (m_curRatio == m_targetRatio)
            return;

        m_curRatio = Mathf.MoveTowards(m_curRatio, m_targetRatio, m_shrinkSpeed * Time.deltaTime);
        // The sign of x is kept, so a character facing left stays facing left.
        Vector3 scale = m_origScale * m_curRatio;
        scale.x = Mathf.Sign(transform.localScale.x) * Mathf.Abs(scale.x);
        transform.localScale = scale;
    }
}
