/*
 * When a collider tagged "Player" touches the key, it plays the coin effect and adds m_value keys,
 * but only if a GameController exists. In either case it removes its drop record from the room
 * manager and destroys itself.
 */
using UnityEngine;

public class ItemKey : MonoBehaviour
{
    [SerializeField]
    int m_value = 1;

    /// <summary>
    /// The drop item objet that this script belongs to.
    /// </summary>
    [SerializeField]
    DropItem.DropItemID m_itemID = DropItem.DropItemID.DropItemKey;

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // For characters only.
        if (other.gameObject.CompareTag("Player"))
        {
            GameController gameController = SingletonBehaviour<GameController>.Instance();
            if (gameController != null)
            {
                Helper.LoadVFX(Resources.Load<GameObject>("VFX/VFXCoin") , this.transform.position, false);
                Helper.AddKey(m_value);
            }

            RoomManager mgr = Helper.GetRoomManager();
            if (mgr != null)
            {
                mgr.DeleteDropItem(m_itemID);
            }

            Destroy(this.gameObject);
        }
    }
}
