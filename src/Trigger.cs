using UnityEngine;

/// <summary>
/// Base of one-shot triggers. Subclasses set m_isTriggered when they fire; Reset (also called by
/// the room's reset) arms them again.
/// </summary>
public abstract class Trigger : MonoBehaviour, Resettable
{
    protected bool m_isTriggered = false;

    public void Reset()
    {
        m_isTriggered = false;
    }
}
