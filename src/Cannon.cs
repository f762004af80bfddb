/*
 * Fires cannon balls from the muzzle on a repeating timer and moves them itself each frame, rather
 * than through physics. A ball is destroyed once its lifetime runs out, and any balls still alive
 * are destroyed when the cannon is destroyed. Each ball's transform and its remaining time sit at
 * the same index in two parallel lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires a cannon ball toward DirectionFire every fire interval. Balls fly straight at
/// SpeedCannonBall (x is taken as a speed, its sign set by the direction) and are removed after
/// m_ballLifeTime seconds; the ball prefab carries its own Killer.
/// </summary>
public class Cannon : MonoBehaviour
{
    [SerializeField] private Direction m_directionFire = Direction.RIGHT;
    [SerializeField] private GameObject m_prefabCannonBall;
    [SerializeField] private Transform m_muzzle;
    [SerializeField] private float m_fireIntervalTime = 2f;
    [SerializeField] private float m_ballLifeTime = 5f;
    [SerializeField] private AudioClip m_soundFire;

    private Vector2 m_speedCannonBall = new Vector2(5f, 0f);
    private float m_timer;
    /// <summary>
    /// Index-matched with m_ballTimes. Fire adds to both lists and Update removes from both
    /// together, so their lengths stay equal.
    /// </summary>
    private List<Transform> m_balls = new List<Transform>();
    private List<float> m_ballTimes = new List<float>();

    public Direction DirectionFire { get { return m_directionFire; } }

    public Vector2 SpeedCannonBall { set { m_speedCannonBall = value; } }

    public void SetFireIntervalTime(float time)
    {
        m_fireIntervalTime = time;
        // Resetting the timer makes the next shot wait a full new interval.
        m_timer = time;
    }

    void Update()
    {
        m_timer -= Time.deltaTime;
        // An interval of zero or less stops firing, but balls already in flight keep moving.
        if (m_timer <= 0f && m_fireIntervalTime > 0f)
        {
            m_timer = m_fireIntervalTime;
            Fire();
        }

        Vector3 velocity = m_speedCannonBall;
        // Only the sign of x comes from the direction. A speed of (-5, 0) fired LEFT gives (-5,
        // 0), and fired RIGHT gives (5, 0).
        velocity.x = Mathf.Abs(velocity.x) * (m_directionFire == Direction.LEFT ? -1f : 1f);
        // Walking backwards lets RemoveAt drop an entry without skipping the next one.
        for (int i = m_balls.Count - 1; i >= 0; --i)
        {
            m_ballTimes[i] -= Time.deltaTime;
            // Also drops balls that were destroyed elsewhere.
            if (m_balls[i] == null || m_ballTimes[i] <= 0f)
            {
                if (m_balls[i] != null)
                {
                    Destroy(m_balls[i].gameObject);
                }
                m_balls.RemoveAt(i);
                m_ballTimes.RemoveAt(i);
                continue;
            }
            m_balls[i].position += velocity * Time.deltaTime;
        }
    }

    void Fire()
    {
        if (m_prefabCannonBall == null)
        {
            return;
        }
        GameObject ball = Instantiate(m_prefabCannonBall) as GameObject;
        // Parenting to the cannon's parent keeps the ball out of the cannon's own hierarchy.
        ball.transform.SetParent(transform.parent);
        ball.transform.position = m_muzzle ? m_muzzle.position : transform.position;
        m_balls.Add(ball.transform);
        m_ballTimes.Add(m_ballLifeTime);
        if (m_soundFire)
        {
            SingletonBehaviour<AudioManager>.Instance().Play(m_soundFire, transform);
        }
    }

    void OnDestroy()
    {
        foreach (Transform ball in m_balls)
        {
            if (ball != null)
            {
                Destroy(ball.gameObject);
            }
        }
    }
}
