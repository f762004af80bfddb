using UnityEngine;

/// <summary>
/// End of the mine cart's ride: a cart that reaches it stops (for example when the rider could not
/// jump out). It then switches itself off until the room's reset.
/// </summary>
public class TriggerForMineCartToMoveEnd : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        MineCart cart = other.GetComponentInParent<MineCart>();
        if (cart)
        {
            cart.StopMove();
            gameObject.SetActive(false);
        }
    }
}
