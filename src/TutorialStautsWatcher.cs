using System;
using UnityEngine;

/// <summary>
/// Sits on a watched object and calls onEnable once on its first frame (after the caller has set
/// the callback) and again each time that object is enabled after that.
/// </summary>
public class TutorialStautsWatcher : MonoBehaviour
{
    public string id;
    public Action<TutorialStautsWatcher> onEnable;

    private bool m_isStarted;

    public static TutorialStautsWatcher AddWatcher(GameObject target, string id)
    {
        TutorialStautsWatcher watcher = target.AddComponent<TutorialStautsWatcher>();
        watcher.id = id;
        return watcher;
    }

    void Start()
    {
        m_isStarted = true;
        OnEnable();
    }

    void OnEnable()
    {
        if (m_isStarted && onEnable != null)
            onEnable(this);
    }
}
