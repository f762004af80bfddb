using System;
using UnityEngine;

/// <summary>
/// A coin flying from its kind's icon to the run's coin total on the game-over screen.
/// </summary>
public class UIGameOverCoinEffect : UIGameOverFlyEffect
{
    public void Move(Vector3 from, Vector3 to, Action<UIGameOverCoinEffect> onDone)
    {
        StartMove(from, to, () =>
        {
            if (onDone != null)
                onDone(this);
        });
    }
}
