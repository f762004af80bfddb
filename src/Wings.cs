using UnityEngine;

/// <summary>
/// On player contact, attaches this object to the player and places it 0.2 above the player's
/// position.
/// </summary>
public class Wings : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // set the weapon so it's a child of the character
            // after the character triggers it...
            transform.parent = other.gameObject.transform;

            // place it in the characaters hand
            Vector2 pos = other.gameObject.transform.position;
            pos.y += 0.2f;
            transform.position = pos;
        }
    }
}
