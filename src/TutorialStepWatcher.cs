using System;
using UnityEngine;

/// <summary>
/// One tutorial step being waited for: onStart runs once, then onRunning every stepInterval
/// seconds until it sets isDone; onEnd then runs once and the watcher removes itself.
/// </summary>
public class TutorialStepWatcher : MonoBehaviour
{
    public string id;
    public bool isDone;
    public float stepInterval = 0.2f;

    public Action<TutorialStepWatcher> onStart;
    public Action<TutorialStepWatcher> onRunning;
    public Action<TutorialStepWatcher> onEnd;

    private bool m_isStarted;
    private bool m_isEnded;
    private float m_timer;

    /// <summary>
    /// The first poll comes on the first frame; a step already done there still gets onEnd.
    /// </summary>
    void Update()
    {
        if (m_isEnded)
            return;

        if (!m_isStarted)
        {
            m_isStarted = true;
            if (onStart != null)
                onStart(this);
        }

        if (!isDone)
        {
            m_timer -= Time.deltaTime;
            if (m_timer > 0f)
                return;

            m_timer = stepInterval;
            if (onRunning != null)
                onRunning(this);
        }

        if (isDone)
        {
            m_isEnded = true;
            if (onEnd != null)
                onEnd(this);
            Destroy(this);
        }
    }
}
