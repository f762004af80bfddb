using UnityEngine;

/// <summary>
/// Pulls a coin to a character (the coin magnet) and collects it on arrival.
/// </summary>
public class CoinFollow : MonoBehaviour
{
    // Distance to the character at which the coin counts as reached.
    private const float REACH_DISTANCE = 0.5f;

    private CharacterBase m_target;
    private float m_speed;
    private float m_strength;

    /// <summary>
    /// The strength is the start speed and also the speed gained each second, so the coin always
    /// catches a running character.
    /// </summary>
    public void StartFollow(CharacterBase target, int strength)
    {
        m_target = target;
        m_strength = strength;
        m_speed = strength;
    }

    // A coin going back to the pool stops following.
    void OnDisable()
    {
        m_target = null;
    }

    void Update()
    {
        if (m_target == null)
        {
            return;
        }
        if (m_target.IsDead())
        {
            m_target = null;
            return;
        }

        Vector3 targetPos = m_target.transform.position;
        targetPos.z = transform.position.z;
        m_speed += m_strength * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, targetPos, m_speed * Time.deltaTime);

        if (Vector3.Distance(transform.position, targetPos) <= REACH_DISTANCE)
        {
            CharacterBase target = m_target;
            m_target = null;
            Coin coin = GetComponent<Coin>();
            if (coin != null)
            {
                coin.Collect(target, target.CCollider);
            }
        }
    }
}
