using UnityEngine;

/// <summary>
/// The tunnel the RoomLoader inserts when the game speed steps up; the reward room follows it.
/// The character runs through and a tap jumps.
/// </summary>
public class TransitionRoom : RoomBase
{
    public override void OnTouch(Vector3 position)
    {
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.Jump();
        }
    }

    public override void OnRelease(Vector3 position)
    {
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.StopJump();
        }
    }

    public override int GetRoomID()
    {
        // Always 0, as the reward room: the tunnel has no room info or ID of its own.
        return 0;
    }
}
