using System;
using UnityEngine;

/// <summary>
/// A score amount flying into the room-unlock bar on the game-over screen; type 1 is base score
/// and 2 bonus score.
/// </summary>
public class UIGameOverScoreEffect : UIGameOverFlyEffect
{
    public void Move(Vector3 from, Vector3 to, Action<UIGameOverScoreEffect> onDone)
    {
        StartMove(from, to, () =>
        {
            if (onDone != null)
                onDone(this);
        });
    }
}
