/*
 * Gives the player a zipline hook. When a Player-tagged collider enters, it spawns the hook prefab
 * on the owning character's hat. It then switches itself off, so it fires once until Reset
 * reactivates it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ZiplineHookTrigger : MonoBehaviour, Resettable
{
    [SerializeField]
    private GameObject prefabHook;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            AttachHook(other.gameObject);
        }
    }

    private void AttachHook(GameObject target)
    {
        CharacterBase character = target.GetComponentInParent<CharacterBase>();
        if (character == null)
        {
            return;
        }

        GameObject gameObject = GameObject.Instantiate(prefabHook) as GameObject;
        gameObject.transform.SetParent(character.gameObject.transform);
        gameObject.transform.position = character.GetHatPosition();
        // ZiplineHook.OnTriggerEnter2D returns early for hooks with this tag.
        gameObject.tag = "Player"; // avoid Zipline Killer

        this.gameObject.SetActive(false);
    }

    public void Reset()
    {
        this.gameObject.SetActive(true);
    }
}
