using System;
using UnityEngine;

/// <summary>
/// Sits on an animated object and relays its animation (frame) events, whose function is
/// OnFrameEvent with a string tag, to whoever set onFrameEvent.
/// </summary>
public class FrameEventListener : MonoBehaviour
{
    public Action<string> onFrameEvent;

    public void OnFrameEvent(string tag)
    {
        if (onFrameEvent != null)
        {
            onFrameEvent(tag);
        }
    }
}
