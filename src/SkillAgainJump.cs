/*
 * A limited extra jump: AgainJump spends one of m_jumpTimes charges, clears vertical speed and
 * fires a mass-scaled upward impulse with a sound and a short particle effect. JumpTimesReset
 * refills the charges, and the skill applies only in the laser, kitchen and giant rooms.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillAgainJump : SkillBase {
    public float m_jumpForce = 10f;         // 跳起的力度
    public int m_jumpTimes = 1;
    protected List<RoomManager.RoomType> m_effectiveRooms;
    protected int m_times;

    [SerializeField]
    private AudioClip m_audioThirdJump = null;

    public SkillAgainJump()
    {
        List<RoomManager.RoomType> l = new List<RoomManager.RoomType>();
        l.Add(RoomManager.RoomType.LASER_ROOM);
        l.Add(RoomManager.RoomType.KITCHEN_ROOM);
        l.Add(RoomManager.RoomType.GIANT_ROOM);
        m_effectiveRooms = l;
    }
    
    // 再次跳动
    public void AgainJump()
    {
        if (!IsCanJump())
        {
            return ;
        }

        m_times++;

        // 把当前的纵轴速度归零
        GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0);
        // 施加一个大小不变的力使我们向上跳起（跳起时减速效应导致的“手感”不好：高处跳得不够远）
        gameObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * m_jumpForce * gameObject.GetComponent<Rigidbody2D>().mass, ForceMode2D.Impulse);

        SingletonBehaviour<AudioManager>.Instance().Play(m_audioThirdJump, transform);
        // vfx
        GameObject goVFX = Resources.Load("VFX/againjump") as GameObject;
        if (goVFX != null)
        {
            goVFX = Instantiate(goVFX) as GameObject;
            if (goVFX != null)
            {
                goVFX.transform.position = transform.position + Vector3.up * 0.5f;
                goVFX.GetComponent<ParticleSystem>().Play();
                Destroy(goVFX, 0.2f);
            }
        } 
    }

    public bool IsCanJump()
    {
        // With m_jumpTimes 1, one extra jump is allowed until JumpTimesReset sets m_times back to
        // zero.
        if (m_times < m_jumpTimes)
        {
            return true;
        }
        return false;
    }

    public void JumpTimesReset()
    {
        m_times = 0;
    }

    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        if (m_effectiveRooms.Contains(roomType))
        {
            return true;
        }

        return false;
    }

}  
