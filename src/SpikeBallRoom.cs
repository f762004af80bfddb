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
}
