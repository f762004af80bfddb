using UnityEngine;

/// <summary>
/// Bee hive room, and the flying rooms (slime, ghost) whose TriggerToFly hands out wings. A tap
/// flaps while the player has wings and jumps otherwise. When a bee kills the player, the hive's
/// event sends every bee swarming onto the body, unless the prop (the hive) has been detached
/// first, as a birth-kid revive does.
/// </summary>
public class BeeHiveRoom : RoomBase
{
    private bool m_isPropDetached;

    public void DetachProp()
    {
        m_isPropDetached = true;
    }

    /// <summary>
    /// Sent upward by a Killer in this room once the character is really dead.
    /// </summary>
    void KilledTheCharacter(Killer killer)
    {
        if (m_isPropDetached)
        {
            return;
        }
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character == null)
        {
            return;
        }
        foreach (Bee bee in GetComponentsInChildren<Bee>())
        {
            bee.SwarmTo(character.transform.position);
        }
    }

    public override void OnTouch(Vector3 position)
    {
        base.OnTouch(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character == null)
        {
            return;
        }
        BeginClick();
        // The state stays flapping after TriggerToStopFly takes the wings until the landing.
        if (TriggerToFly.CanFly && character.GetState() == CharacterBase.eCharacterState.STATE_FLAPPING)
        {
            character.Flap();
        }
        else
        {
            character.Jump();
        }
    }

    public override void OnRelease(Vector3 position)
    {
        base.OnRelease(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character && character.GetState() != CharacterBase.eCharacterState.STATE_FLAPPING)
        {
            character.StopJump();
        }
        EndTeach();
    }

    public override void Reset()
    {
        base.Reset();
        m_isPropDetached = false;
    }
}
