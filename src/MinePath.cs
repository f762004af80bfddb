using UnityEngine;

/// <summary>
/// Marks a piece of mine track. The mine cart can only jump while it stands on one.
/// </summary>
public class MinePath : MonoBehaviour
{
}
