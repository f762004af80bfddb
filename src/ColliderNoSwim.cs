using UnityEngine;

/// <summary>
/// Trigger zone (rocks, the tank rim) where the player cannot dive: while the player overlaps any
/// of them, swimming input is ignored. The count is shared by all zones.
/// </summary>
public class ColliderNoSwim : MonoBehaviour
{
    private static int s_playerInside = 0;

    public static bool CanSwim()
    {
        return s_playerInside <= 0;
    }

    /// <summary>
    /// Forgets every overlap; rooms call it on entry so a zone left behind cannot block swimming.
    /// </summary>
    public static void Reset()
    {
        s_playerInside = 0;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            s_playerInside++;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player") && s_playerInside > 0)
        {
            s_playerInside--;
        }
    }
}
