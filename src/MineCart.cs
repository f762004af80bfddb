using UnityEngine;

/// <summary>
/// The mine cart. When the player lands in it, the player is seated (parented, kinematic) and the
/// cart rolls right at m_speed; a tap makes it jump while it stands on a MinePath. The room makes
/// the player jump out and calls StopMove.
/// </summary>
public class MineCart : MonoBehaviour
{
    [SerializeField] private float m_speed = 8f;
    [SerializeField] private float m_jumpSpeed = 9f;
    [SerializeField] private Transform m_seat;

    private Rigidbody2D m_rigidbody;
    private bool m_isMoving;
    private int m_pathContacts;
    private CharacterBase m_rider;

    void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody2D>();
        if (m_seat == null)
        {
            m_seat = transform;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_rider != null || !other.CompareTag("Player"))
        {
            return;
        }
        CharacterBase character = other.GetComponentInParent<CharacterBase>();
        if (character == null || character != SingletonBehaviour<GameController>.Instance().GetCharacter())
        {
            return;
        }
        m_rider = character;
        Rigidbody2D body = character.GetComponent<Rigidbody2D>();
        if (body)
        {
            body.velocity = Vector2.zero;
            body.isKinematic = true;
            body.interpolation = RigidbodyInterpolation2D.None;
        }
        character.transform.SetParent(m_seat);
        character.transform.localPosition = Vector3.zero;
        m_isMoving = true;
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.GetComponentInParent<MinePath>())
        {
            m_pathContacts++;
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.GetComponentInParent<MinePath>() && m_pathContacts > 0)
        {
            m_pathContacts--;
        }
    }

    void FixedUpdate()
    {
        if (!m_isMoving)
        {
            return;
        }
        // The seated rider keeps its run velocity, so it is held on the seat each step.
        if (m_rider)
        {
            m_rider.transform.localPosition = Vector3.zero;
        }
        if (m_rigidbody && !m_rigidbody.isKinematic)
        {
            m_rigidbody.velocity = new Vector2(m_speed, m_rigidbody.velocity.y);
        }
        else
        {
            transform.position += Vector3.right * m_speed * Time.fixedDeltaTime;
        }
    }

    public void Jump()
    {
        if (!m_isMoving || m_pathContacts <= 0 || m_rigidbody == null)
        {
            return;
        }
        m_rigidbody.velocity = new Vector2(m_rigidbody.velocity.x, m_jumpSpeed);
    }

    /// <summary>
    /// Stops rolling; the seat is freed, since the rider has left by now.
    /// </summary>
    public void StopMove()
    {
        m_isMoving = false;
        m_rider = null;
        if (m_rigidbody)
        {
            m_rigidbody.velocity = new Vector2(0f, m_rigidbody.velocity.y);
        }
    }
}
