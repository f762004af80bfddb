/*
 * Periodically fires a random number of coins through a Launcher on the same object while the
 * skill is switched on. TakeEffect finds and enables the Launcher and sets the flag that Update
 * checks, and LoseEffect clears the flag and disables the Launcher. Each time Update's countdown
 * runs out, it picks a new random interval and a new coin count.
 */
using UnityEngine;

public class SkillCreateCoin : SkillBase
{
    protected float m_timer                                 = 0;
    protected bool m_isEffective                            = false;
    protected Launcher m_launcher                           = null;

    public Vector2 m_direction                              = Vector2.right;
    public int m_minCoinNum                                 = 1;
    public int m_maxCoinNum                                 = 5;
    public float m_minInterval                              = 1.0f;
    public float m_maxInterval                              = 3.0f;

    // Use this for initialization
    void Start()
    {
        
    }

    /// <summary> one-shot. </summary>
    void Init()
    {
       
    }

    void Update()
    {
        // m_timer starts at 0, so the first shot fires on the first frame after TakeEffect.
        if (m_isEffective)
        {
            m_timer -= Time.deltaTime;
            if (m_timer < 0.0f)
            {
                // The float overload of Random.Range includes both ends, so the next wait lies
                // between m_minInterval and m_maxInterval.
                m_timer = Random.Range(m_minInterval, m_maxInterval);
                // The int overload excludes its upper bound, hence the +1: with the defaults 1 and
                // 5, coinNum is 1 to 5.
                int coinNum = Random.Range(m_minCoinNum, m_maxCoinNum + 1);
                // Shots start one m_direction offset away from the object's position.
                m_launcher.Shoot((Vector2)transform.position + m_direction, coinNum);
            }
        }
    }

    public void TakeEffect()
    {
        // The Launcher is looked up once and switched on again on every call, as LoseEffect
        // switches it off.
        if (m_launcher == null)
        {
            m_launcher = GetComponent<Launcher>();
        }
        if (m_launcher != null)
        {
            m_launcher.SetON();
        }

        m_isEffective = true;
    }

    public void LoseEffect()
    {
        if (m_isEffective)
        {
            m_isEffective = false;

            if (m_launcher != null)
            {
                m_launcher.SetOFF();
            }
        }
    }

    public bool IsEffective()
    {
        return m_isEffective;
    }

    /* 
     * don't clear this skill, if return value is true.
     */
    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        // Returning true keeps the skill when entering either of these two room types.
        if (roomType == RoomManager.RoomType.PIRANHA_TANK
            || roomType == RoomManager.RoomType.BIRDPOOP_ROOM)
        {
            return true;
        }
        return false;
    }
}
