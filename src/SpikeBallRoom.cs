using UnityEngine;

/// <summary>
/// Falling room with spiders (SpikeBall) instead of cannons; it falls like the umbrella room.
/// When the player is caught, every spider stops.
/// </summary>
public class SpikeBallRoom : UmbrellaRoom
{
    public void DisableAllSpiders()
    {
        foreach (SpikeBall spider in GetComponentsInChildren<SpikeBall>())
        {
            spider.enabled = false;
        }
    }

    /// <summary>
    /// A player a spider caught is on the HazardNoKill layer, which the floor does not stop: it falls
    /// through to the dead line below the room, and there its run ends.
    /// </summary>
    public override void OnCrossDeadLine(Collider2D other)
    {
        CharacterBase character = other.GetComponentInParent<CharacterBase>();
        if (character && !character.IsDead())
        {
            character.FinishDying();
        }
    }
}
