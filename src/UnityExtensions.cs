using UnityEngine;

/// <summary>
/// Extension methods on engine types. Helper.ParticleSystemLength is one too.
/// </summary>
public static class UnityExtensions
{
    /// <summary>
    /// Reparents keeping the local position, rotation and scale (the prefab layout) unless
    /// worldPositionStays is true, which keeps the world placement instead.
    /// </summary>
    public static void SetParentE(this Transform transform, Transform parent, bool worldPositionStays = false)
    {
        transform.SetParent(parent, worldPositionStays);
    }

    /// <summary>
    /// Depth-first search of all descendants (not the transform itself) for the first one with
    /// that name; null when there is none.
    /// </summary>
    public static Transform FindInChildren(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindInChildren(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// True when the base layer's current state has that name.
    /// </summary>
    public static bool IsCurrentState(this Animator animator, string stateName)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
    }
}
