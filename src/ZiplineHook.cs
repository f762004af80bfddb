/*
 * Carries a locked character along a zipline. Lock makes the character a child of the hook, and
 * Move sets the end point, speed and end callback. Update then slides the hook there, keeping the
 * character's hat on the hook's tail point, and runs the callback on arrival. After Unlock, the
 * hook becomes a child of the character, and Update keeps its tail on the hat. While riding,
 * contact with another hook or a Player-tagged collider goes to the Killer base, then destroys the
 * hook and sets the rider's death state, unless this hook is tagged Player.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class ZiplineHook : Killer
{
    /// <summary>
    /// The arrival callback type; Zipline passes its DetachHook here.
    /// </summary>
    public delegate void OnMoveEnd(ZiplineHook hook, GameObject target);

    [SerializeField]
    private GameObject m_head;
    [SerializeField]
    private GameObject m_tail;
    [SerializeField]
    private AudioClip m_soundOnZipLine;

    // 勾掛鉤子時的鳴叫聲
    [SerializeField]
    private AudioClip m_soundHookOnZip;

    private Transform m_transform;
    private Transform m_tailTransform;

    private float m_speed = 0;
    private GameObject m_target;
    private Transform m_targetTransform;
    private CharacterBase m_character;
    private OnMoveEnd m_onMoveEnd;

    private bool m_isLocked = false;

    Vector3 m_to = Vector3.zero;

    Vector3 m_targetNewPos = Vector3.zero; // for AdjustPosition

    AudioSource m_soundOnZipLinePlayer;

    void Awake()
    {
        m_transform = transform;
        // The tail transform is cached here, so m_tail must be assigned before Awake.
        m_tailTransform = m_tail.transform;
    }

    public Vector3 GetHeadPosition()
    {
        return m_head.transform.position;
    }

    public float GetHeadOffsetX()
    {
        // Pivot minus head point; adding it to a position puts the head there.
        return m_transform.position.x - m_head.transform.position.x;
    }

    public float GetHeadOffsetY()
    {
        return m_transform.position.y - m_head.transform.position.y;
    }

    public float GetTailOffsetX()
    {
        // Pivot minus tail point; Update adds it to the hat position so that the tail lands on the
        // hat.
        return m_transform.position.x - m_tailTransform.position.x;
    }

    public float GetTailOffsetY()
    {
        return m_transform.position.y - m_tailTransform.position.y;
    }

    public void Lock(GameObject target)
    {
        m_isLocked = true;

        m_target = target;
        m_targetTransform = m_target.transform;
        // From here the character moves with the hook.
        m_targetTransform.SetParent(transform);
        m_character = m_target.GetComponent<CharacterBase>();
    }

    void AdjustPosition()
    {
        float offsetX = 0;
        float offsetY = 0;

        if (m_character)
        {
            Vector2 hatPosition = m_character.GetHatPosition();
            // Offset from the hat to the character's pivot. Without a CharacterBase it stays zero,
            // and the pivot itself goes on the tail.
            offsetX = m_targetTransform.position.x - hatPosition.x;
            offsetY = m_targetTransform.position.y - hatPosition.y;
        }

        m_targetNewPos.x = m_tailTransform.position.x + offsetX;
        m_targetNewPos.y = m_tailTransform.position.y + offsetY;
        m_targetNewPos.z = m_tailTransform.position.z;

        m_targetTransform.position = m_targetNewPos;
    }

    public void Unlock(bool willDestroy)
    {
        if (m_target)
        {
            m_target.transform.SetParent(null);
            // The parents swap: the character returns to the root, and the hook now rides on it.
            transform.SetParent(m_target.transform);
            m_isLocked = false;
        }

        m_target = null;
        m_character = null;

        if (willDestroy)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    public void Move(Vector3 from, Vector3 to, float speed, OnMoveEnd onMoveEnd)
    {
        m_to = to;
        m_speed = speed;
        m_onMoveEnd = onMoveEnd;
    }

    void Update()
    {
        // When unlocked, a hook parented to a character follows its hat every frame.
        if (m_target == null)
        {
            if (m_transform.parent != null)
            {
                CharacterBase character = m_transform.parent.GetComponent<CharacterBase>();
                if (character != null)
                {
                    m_transform.position = character.GetHatPosition();
                    // The offset is read after the pivot moves to the hat, but it does not change
                    // with position, so the tail ends on the hat.
                    m_transform.position = new Vector3(m_transform.position.x + GetTailOffsetX(), m_transform.position.y + GetTailOffsetY(), m_transform.position.z);
                }
            }
            return;
        }

        if (m_isLocked == false)
        {
            return;
        }

        m_transform.position = Vector3.MoveTowards(m_transform.position, m_to, m_speed * Time.deltaTime);

        // Arrival needs both x and y to reach the end point. MoveTowards lands exactly on it once
        // it is within one step; for example, speed 5 at 0.02 s per frame moves 0.1 units a frame.
        if (m_transform.position.x >= m_to.x && m_transform.position.y >= m_to.y)
        {
            // Zipline's DetachHook unlocks here, which clears m_target, so later frames take the
            // follow branch.
            m_speed = 0;
            if (m_onMoveEnd != null)
            {
                m_onMoveEnd(this, m_target);
            }
        }
        else
        {
            AdjustPosition();
        }
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (m_target == null)
        {
            return;
        }

        // Hooks tagged Player, such as those from ZiplineHookTrigger, return here before any kill.
        if (gameObject.tag == "Player")
        {
            return;
        }

        ZiplineHook h = other.gameObject.GetComponent<ZiplineHook>();

        // Only another hook or a Player-tagged collider counts, and a Player-tagged hook is
        // ignored.
        if (h == null && other.tag != "Player")
        {
            return;
        }

        if (h != null)
        {
            if (h.tag.Equals("Player"))
            {
                return;
            }
        }

        base.OnTriggerEnter2D(other);

        CharacterBase character = m_target.GetComponent<CharacterBase>();
        if (character)
        {
            Unlock(true);
            ZiplineTourRoom.SetStateOnZiplineDeath(character);
        }
    }

    void OldOnTriggerEnter2D(Collider2D other)
    {
        if (m_target == null)
        {
            return;
        }

        ZiplineHook h = other.gameObject.GetComponent<ZiplineHook>();
        if (h == null)
        {
            return;
        }

        CharacterBase character = m_target.GetComponent<CharacterBase>();
        if (character)
        {
            Unlock(true);
            ZiplineTourRoom.SetStateOnZiplineDeath(character);
        }
    }

    public void OnAutoHookOnZipLine()
    {
        AudioManager.Instance().Play(m_soundHookOnZip, this.transform);

        // The loop source is made on the first hook-on and resumed after that; OnDetachZipline
        // pauses it.
        if (m_soundOnZipLinePlayer == null)
        {
            m_soundOnZipLinePlayer = AudioManager.Instance().Play(m_soundOnZipLine, this.transform, true);
        }
        else
        {
            m_soundOnZipLinePlayer.UnPause();
        }
    }

    public void OnDetachZipline()
    {
        if (m_soundOnZipLinePlayer)
        {
            m_soundOnZipLinePlayer.Pause();
        }
    }
}
