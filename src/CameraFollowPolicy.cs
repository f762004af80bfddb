/*
 * Abstract base whose subclasses each supply their own TrackTarget behaviour.
 */
using UnityEngine;

public abstract class CameraFollowPolicy
{
    public abstract void TrackTarget();
}
