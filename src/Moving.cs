using UnityEngine;

/// <summary>
/// Base of the movers (Moving2D, MovePingPongLRSin, ActionCycleZ, ...). A mover only moves while
/// IsMoving is set; it starts moving unless the prefab says otherwise.
/// </summary>
public class Moving : MonoBehaviour
{
    [SerializeField] private bool m_isMoving = true;

    public bool IsMoving
    {
        get { return m_isMoving; }
        set { m_isMoving = value; }
    }
}
