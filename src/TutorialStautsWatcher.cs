using System;
using UnityEngine;

/// <summary>
/// Sits on a watched object and calls onEnable each time that object is enabled again after the
/// watcher was added.
/// </summary>
public class TutorialStautsWatcher : MonoBehaviour
{
    public string id;
    public Action<TutorialStautsWatcher> onEnable;

    public static TutorialStautsWatcher AddWatcher(GameObject target, string id)
    {
        TutorialStautsWatcher watcher = target.AddComponent<TutorialStautsWatcher>();
        watcher.id = id;
        return watcher;
    }

    void OnEnable()
    {
        if (onEnable != null)
            onEnable(this);
    }
}
