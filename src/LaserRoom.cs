using UnityEngine;

/// <summary>
/// Running room lined with KillerLaser beams: a tap jumps over them, releasing ends the rise.
/// </summary>
public class LaserRoom : RoomBase
{
    /// <summary>
    /// Lays copies of the tier's hazard creater across the action zone, a random tier distance
    /// apart; the room's reset removes them.
    /// </summary>
    protected override void LoadHazards(Difficulty difficulty)
    {
        Vector3 position = difficulty.HazardCreater.transform.position;
        position.x = m_colliderActionZoneIn.position.x;
        while (position.x < m_colliderActionZoneEnd.position.x)
        {
            GameObject creater = Instantiate(difficulty.HazardCreater) as GameObject;
            creater.transform.SetParent(transform);
            creater.transform.position = position;
            creater.SetActive(true);
            creater.GetComponent<HazardCreater>().Create();
            m_hazardGameObjects.Add(creater);
            position.x += difficulty.Distance.RandomBetween();
        }
    }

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
