using UnityEngine;

/// <summary>
/// Told by Moving2D each time the mover turns at an end of its range.
/// </summary>
public interface Moving2DMessageListener
{
    void OnMovingToPingPongPoint(GameObject sender);
}
