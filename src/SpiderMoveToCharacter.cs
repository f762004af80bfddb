/*
 * Moves an object toward a target transform plus a random offset, or back to its starting local
 * position. It flips its vertical scale to face the way it heads. SetTarget picks the target and
 * offset, CanMove gates the movement, BackToInitPosition switches to returning, and Reset restores
 * the start. Update does nothing unless a target is set.
 */
using UnityEngine;

public class SpiderMoveToCharacter : MonoBehaviour, Resettable
{
    [SerializeField]
    private float m_speed = 0;

    [SerializeField]
    private MinMax m_offsetX = default(MinMax);
    [SerializeField]
    private MinMax m_offsetY = default(MinMax);

    [SerializeField]
    private AudioClip m_soundSwarmToDeath;

    private Vector2 m_offset;

    Transform m_target;

    bool m_active;

    Vector2 m_initPos;

    bool m_back = false;

    void Awake()
    {
        // Captured once in Awake, so Reset and the return movement both aim for the position held
        // at load.
        m_initPos = transform.localPosition;
    }

    public void BackToInitPosition()
    {
        m_back = true;
    }

    public void Reset()
    {
        m_target = null;
        m_active = false;
        m_back = false;
        transform.localPosition = m_initPos;
    }

    public void SetSpeed(float speed)
    {
        m_speed = speed;
    }

    public void CanMove(bool active)
    {
        m_active = active;
    }

    public void SetTarget(Transform target)
    {
        // Setting the same target again keeps the current offset and plays no sound.
        if (m_target != target)
        {
            m_target = target;

            m_offset.x = m_offsetX.RandomBetween();
            m_offset.y = m_offsetY.RandomBetween();

            if (m_soundSwarmToDeath)
            {
                AudioManager.Instance().Play(m_soundSwarmToDeath, transform);
            }
        }
    }

    void Update()
    {
        if (m_target)
        {
            CheckDirection();

            if (m_active)
            {
                Move();
            }
        }
    }

    private void Move()
    {
        if (m_back)
        {
            // The return works in local space and the chase in world space. Assigning a Vector2 to
            // position sets z to 0.
            transform.localPosition = Vector2.MoveTowards(transform.localPosition, m_initPos, m_speed * Time.deltaTime);
        }
        else
        {
            transform.position = Vector2.MoveTowards(transform.position, (Vector2)m_target.position + m_offset, m_speed * Time.deltaTime);
        }
    }

    private void CheckDirection()
    {
        // This is the signed horizontal distance from the goal point. Own x 5, target x 3 and
        // offset 1 give 1, so the object is right of the goal. Values under 0.0001 are skipped so
        // the facing does not flip while aligned.
        float dirX = transform.position.x - m_target.position.x - m_offset.x;
        if (Mathf.Abs(dirX) < 0.0001f)
        {
            return;
        }

        Vector2 scale = transform.localScale;

        // While returning, the same distance to the target is used, but the facing is inverted.
        if (m_back)
        {
            if (dirX > 0)
            {
                if (scale.y < 0)
                {
                    scale.y *= -1;
                }
            }
            else
            {
                if (scale.y > 0)
                {
                    scale.y *= -1;
                }
            }
        }
        else
        {
            if (dirX > 0)
            {
                if (scale.y > 0)
                {
                    scale.y *= -1;
                }
            }
            else
            {
                if (scale.y < 0)
                {
                    scale.y *= -1;
                }
            }
        }

        transform.localScale = scale;
    }
}
