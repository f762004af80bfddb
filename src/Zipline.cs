/*
 * Runs a zipline between a head point and a tail point. When the player's hook leaves this
 * trigger, AutoHook checks that the player can ride and attaches the hook, which then carries the
 * character toward the tail. AttachHook can also be called directly for any hooked character. It
 * passes DetachHook as the callback that ends the ride: the player is launched with Thrown at
 * m_speedX and m_speedY, and any other character falls and is destroyed. The state field blocks
 * further auto-hooking until DetachHook sets it back to idle.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Zipline : MonoBehaviour
{
    enum eState
    {
        kIdle,
        kHooking
    }

    [SerializeField]
    private float m_speedX = 1.0f;

    [SerializeField]
    private float m_speedY = 1.0f;

    [SerializeField]
    private Transform m_head;
    [SerializeField]
    private Transform m_tail;

    [SerializeField]
    private GameObject prefabFirework;

    private eState m_curState;

    void OnTriggerExit2D(Collider2D other)
    {
        if (m_curState == eState.kIdle)
        {
            AutoHook(other.gameObject);
        }
    }

    private void AutoHook(GameObject other)
    {
        ZiplineHook hook = other.GetComponent<ZiplineHook>();
        if (hook == null)
        {
            return;
        }

        CharacterBase target = other.GetComponentInParent<CharacterBase>();
        if (target != GameController.Instance().GetCharacter())
        {
            return;
        }

        if (target.IsNotControl())
        {
            return;
        }

        // Riders at or past the tail are not hooked, because the ride only moves toward the tail.
        if (target.transform.position.x >= GetTailPosition().x)
        {
            return;
        }

        ZiplineTourRoom.SetStateOnZipline(target);

        AttachHook(hook, m_speedX);
        hook.OnAutoHookOnZipLine();

        m_curState = eState.kHooking;
    }

    public Vector3 GetHeadPosition()
    {
        return m_head.position;
    }

    public Vector3 GetTailPosition()
    {
        return m_tail.position;
    }

    public void AttachHook(ZiplineHook hook, float speedX)
    {
        CharacterBase character = hook.GetComponentInParent<CharacterBase>(); if (character == null) {
            return;
        }

        hook.transform.SetParent(transform);
        // Places the hook so its head point lands on this object's position, by adding the hook's
        // own pivot-minus-head offset.
        hook.transform.position = transform.position;
        hook.transform.position = new Vector3(hook.transform.position.x + hook.GetHeadOffsetX(), hook.transform.position.y + hook.GetHeadOffsetY(), hook.transform.position.z);

        // Keeps the hook's height but clamps its x between head and tail. With head x 0 and tail x
        // 10, a character at x -2 is placed at 0 and one at x 4 stays at 4.
        Vector3 hookPosition = GetHookPosition(hook.transform, character.transform);
        hook.transform.position = hookPosition;

        hook.Lock(character.gameObject);
        // A speedX of zero or less falls back to the serialized m_speedX.
        hook.Move(hookPosition, m_tail.transform.position, speedX <= 0 ? m_speedX : speedX, this.DetachHook);

        GameObject obj = GameObject.Instantiate(prefabFirework) as GameObject;
        // Named so that DetachHook can find it and remove it by name.
        obj.name = "ZIP_firework";
        obj.transform.SetParent(hook.transform);
        obj.transform.position = hook.GetHeadPosition();
    }

    public void DetachHook(ZiplineHook hook, GameObject target)
    {
        CharacterBase character = target.GetComponent<CharacterBase>();
        if (character)
        {
            CharacterBase player = GameController.Instance().GetCharacter();
            if (character == player)
            {
                // The player's hook is kept rather than destroyed; Unlock moves it onto the
                // character.
                hook.Unlock(false);
                character.SetGravityScale(2.0f);
                character.Thrown(new Vector2(m_speedX, m_speedY));

                PlayerEventParam parameter = new PlayerEventParam();
                parameter.pe = RoDPlayerEvent.PE_SWITCHZIPLINELANE;
                Singleton<PlayerEventMgr>.Instance().SendEvent(parameter);
            }
            else
            {
                // Any other character loses its hook and its collider, falls, and is destroyed
                // after two seconds.
                hook.Unlock(true);
                character.CCollider.enabled = false;
                character.SetGravityScale(2.0f);
                character.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
                character.StartFall(10.0f);
                GameObject.Destroy(character.gameObject, 2.0f);
            }

            Transform firework = hook.transform.Find("ZIP_firework");
            if (firework)
            {
                GameObject.Destroy(firework.gameObject);
            }

            m_curState = eState.kIdle;
            hook.OnDetachZipline();
        }
    }

    private Vector3 GetHookPosition(Transform hook, Transform target)
    {
        // 限制在機關範圍內
        float x = Mathf.Clamp(target.position.x, m_head.position.x, m_tail.position.x);
        return new Vector3(x, hook.position.y, hook.position.z);
    }
}
