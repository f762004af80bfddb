/*
 * When a Player-tagged collider enters and Whale is assigned, finds its CharacterBase and has the
 * Whale start following that character.
 */
using UnityEngine;

public class WhaleTrigger : MonoBehaviour
{
    [SerializeField]
    public Transform		Whale;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player") && this.Whale)
        {
            CharacterBase character = other.gameObject.GetComponentInParent<CharacterBase>();
            if (character != null)
            {
                this.Whale.GetComponent<Whale>().Navigate(character.gameObject);
            }
        }
    }
}
