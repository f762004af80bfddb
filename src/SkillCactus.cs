/*
 * A cactus skill that rescues the host from a crocodile or chaser kill. IsEffective checks the
 * killer; SetEaten shrinks and hides the host; SetGodMode shows it again, plays the vomit effect
 * and sound, and briefly slows time. While god mode lasts, Update grows the host back to its saved
 * scale, and EndGodMode restores the scale, makes the skill reusable and reverts the sorting
 * layers. Only chase and barrel rooms allow it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillCactus : GodModeBase {
    [SerializeField]
    private float m_slowTimeRatio = 0.3f;    // 时间流淌速度
    [SerializeField]
    private GameObject m_vfxVomit;
    [SerializeField]
    private AudioClip m_audioEffect;    // 激活声

    private List<Renderer> m_skillOthers;   // 技能生效时，哪些对象也放在Skill层

    private Vector3 m_origScale;

    protected List<int> m_killerTypeList;

    protected List<RoomManager.RoomType> m_effectiveRooms;

    public SkillCactus()
    {
        m_skillOthers = new List<Renderer>();

        List<int> l = new List<int>();
        l.Add((int)CharacterBase.eCharacterDeathCause.DEATH_CAUSE_CROCODILE);
        l.Add((int)CharacterBase.eCharacterDeathCause.DEATH_CAUSE_CHASER);   // the chase room's bird king
        m_killerTypeList = l;

        List<RoomManager.RoomType> l2 = new List<RoomManager.RoomType>();
        l2.Add(RoomManager.RoomType.CHASE_ROOM);
        l2.Add(RoomManager.RoomType.BARREL_ROOM);
        m_effectiveRooms = l2;
    }

    // 判断仙人掌技能是否能发动
    public bool IsEffective(Killer kKiller)
    {
        // Needs a non-null killer, an idle and unused skill, and a death cause in
        // m_killerTypeList.
        if (kKiller && !m_isEffective && !m_isUsed && m_killerTypeList.Contains((int)kKiller.DeathCause))
        {
            return true;
        }
        return false;
    }

    public void SetEaten()
    {
        // The scale is saved only while the host is active, so a second call on the hidden host
        // keeps the first saved scale.
        if (m_host.gameObject.activeInHierarchy)
        {
            m_origScale = m_host.gameObject.transform.localScale;
            m_host.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            m_host.gameObject.SetActive(false);
        }
    }

    public override void SetGodMode()
    {
        if (!m_isEffective && !m_isUsed)
        {
            // The host is reactivated only on a fresh use, before the base god mode starts.
            m_host.gameObject.SetActive(true);
        }
        base.SetGodMode();

        // 吐出特效
        if (m_vfxVomit)
        {
            GameObject vfxVomitInst = GameObject.Instantiate<GameObject>(m_vfxVomit);
            if (vfxVomitInst)
            {
                vfxVomitInst.transform.position = transform.position;
                Destroy(vfxVomitInst, 1.2f);
            }
        }
        SingletonBehaviour<AudioManager>.Instance().Play(m_audioEffect, transform);
            
        // 减慢时间的流逝
        Time.timeScale *= m_slowTimeRatio;

        // Invoke counts scaled time, so at 0.3 the 0.4 second wait lasts about 1.3 real seconds.
        Invoke("ResetTimeScale", 0.4f);
    }

    // 结束其无敌模式
    protected override void EndGodMode()
    {
        m_host.gameObject.transform.localScale = m_origScale;
        base.EndGodMode();

        m_isUsed = false;

        // 恢复层级
        RevertLayer();
    }

    private void ResetTimeScale()
    {
        Time.timeScale /= m_slowTimeRatio;

        // ResetTimeScale also fades out the backlight, so m_vfxBg must exist by then.
        FadeInOut tFade = m_vfxBg.GetComponent<FadeInOut>();
        if (tFade)
        {
            tFade.Hide();
        }
    }

    // change the layer while the skill is running
    protected override void ModifyLayer()
    {
        m_host.Render.sortingLayerName = "SkillPlayer";

        m_vfxBg.GetComponent<Renderer>().sortingLayerName = "SkillBG";

        // 把鳄鱼等追踪型的敌人拿到前面来
        if (m_curRoom)
        {
            BarrelRoom currBarrelRoom = m_curRoom as BarrelRoom;
            if (currBarrelRoom && currBarrelRoom.MCrocodile)
            {
                Renderer crocodileRenderer = currBarrelRoom.MCrocodile.GetComponent<Renderer>();
                if (crocodileRenderer)
                {
                    // The barrel room's crocodile is added to the list so it is drawn in front
                    // together with the host during the skill.
                    m_skillOthers.Add(crocodileRenderer);
                }

            }
        }

        // 切换层级
        for (int i = 0; i < m_skillOthers.Count; ++i) 
        {
            Renderer r = m_skillOthers[i];
            if (r)
            {
                r.sortingLayerName = "SkillOther";
            }
        }
    }

    protected override void RevertLayer()
    {
        m_host.Render.sortingLayerName = "Player";

        // 恢复其他物体层级
        for (int i = 0; i < m_skillOthers.Count; ++i )
        {
            Renderer r = m_skillOthers[i];
            if (r)
            {
                r.sortingLayerName = "FGObjects";
            }
        }

        m_skillOthers.Clear();
    }

    // 是否在当前页面下技能有效
    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        if (m_effectiveRooms.Contains(roomType))
        {
            return true;
        }

        return false;
    }

    protected override void Update()
    {
        base.Update();

        if (IsGod() && m_host.gameObject.transform.localScale != m_origScale)
        {
            Vector3 src = m_host.gameObject.transform.localScale;
            // Growing by at most 0.04 per frame, a host shrunk to 0.4 reaches a scale of 1 after
            // 15 frames.
            Vector3 dest = Vector3.MoveTowards(src, m_origScale, 0.04f);
            m_host.gameObject.transform.localScale = dest;
        }
    }
}
