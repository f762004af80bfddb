using UnityEngine;

/// <summary>
/// A shot from a Launcher (for example a coin thrown by a skill). It flies at the given velocity
/// and goes back to its launcher's pool after m_lifeTime seconds.
/// </summary>
public class Bullet : MonoBehaviour
{
    [SerializeField] private float m_lifeTime = 3f;

    private Vector2 m_velocity;
    private Launcher m_launcher;
    private float m_timer;

    public void Init(Vector2 velocity, Launcher launcher)
    {
        m_velocity = velocity;
        m_launcher = launcher;
        m_timer = m_lifeTime;
        transform.position = launcher.transform.position;
    }

    public void SetPos(Vector3 position)
    {
        transform.position = position;
    }

    void Update()
    {
        transform.position += (Vector3)(m_velocity * Time.deltaTime);
        m_timer -= Time.deltaTime;
        if (m_timer <= 0f)
        {
            if (m_launcher != null)
            {
                m_launcher.RecoveryBullet(this);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
