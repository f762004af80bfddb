using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutine helper: StartCoroutine(DelayToInvoke.DelayToInvokeDo(action, delay)) runs the action
/// once after delay seconds of scaled game time.
/// </summary>
public static class DelayToInvoke
{
    public static IEnumerator DelayToInvokeDo(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
