using UnityEngine;

/// <summary>
/// Running room lined with KillerLaser beams: a tap jumps over them, releasing ends the rise.
/// </summary>
public class LaserRoom : RoomBase
{
    public override void OnTouch(Vector3 position)
    {
        base.OnTouch(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            BeginClick();
            character.Jump();
        }
    }

    public override void OnRelease(Vector3 position)
    {
        base.OnRelease(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.StopJump();
        }
        EndTeach();
    }
}
