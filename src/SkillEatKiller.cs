/*
 * While active, lets the host swallow killers whose death cause is listed in m_eatTypes.
 * TakeEffect turns it on only when the active room's ID, read as a RoomType, is in
 * m_effectiveRooms. OnEffect then scales the object, starts a shader blink loop, spawns effects
 * and slows time. CanEat eats the killer's host and sends an event for poo, and OnTriggerCall
 * plays a discovery animation when a matching killer enters. LoseEffect, also triggered when the
 * host dies, restores scale, shader and effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEatKiller : SkillCombo
{
    public AudioClip m_activeSound;
    public Shader m_newShader;
    public GameObject m_vfxActivate;
    public GameObject m_vfxEat;
    public GameObject m_vfxPowerUp;
    [SerializeField] private AudioClip m_audioEat;

    protected bool m_isEffective = false;
    protected bool m_scaleNormal = false;
    protected CharacterBase m_host;
    protected GameObject m_vfx = null;
    protected Shader m_originalShader;   // 原来的shader。

    [SerializeField] protected string m_eatAnimation = string.Empty;
    [SerializeField] protected string m_discoverAnimation = string.Empty;

    public float m_scaleRatio = 1.5f;
    public float m_slowTimeRatio = 0.3f;

    // 可以吃的类型。
    public List<CharacterBase.eCharacterDeathCause> m_eatTypes = new List<CharacterBase.eCharacterDeathCause>();
    // 有效的房间
    public List<RoomManager.RoomType> m_effectiveRooms = new List<RoomManager.RoomType>();

    protected override void Start()
    {
        base.Start();

        m_host = GetComponent<CharacterBase>();
    }

    public void TakeEffect()
    {
        if (m_isEffective)
            return;

        // 只在某些房间中才打开。
        Room activeRoom = Helper.GetGameController().GetActiveRoom();
        if (activeRoom != null)
        {
            int roomID = activeRoom.GetRoomID();
            // The room ID is cast straight to RoomType, so this relies on room IDs matching the
            // enum values.
            if (m_effectiveRooms.Contains((RoomManager.RoomType)roomID))
            {
                OnEffect();
            }
        }   
    }

    // 闪烁效果。
    void BlinkAnimation()
    {
        // 如果变大了就一直闪动。
        if (!m_scaleNormal)
        {
            // Swaps between the saved shader and m_newShader every 0.1 seconds of scaled time
            // while enlarged; once EndVfx sets m_scaleNormal to true, the next call stops
            // rescheduling.
            if (m_render.material.shader == m_originalShader)
            {
                m_render.material.shader = m_newShader;
            }
            else
            {
                m_render.material.shader = m_originalShader;
            }
            Invoke("BlinkAnimation", 0.1f);
        }
    }

    void ResetTimeScale()
    {
        Time.timeScale /= m_slowTimeRatio;
    }

    private void OnEffect()
    {
        m_isEffective = true;
        // Forcing m_scaleNormal true makes the block run on every call; the m_isEffective check in
        // TakeEffect prevents a second enlargement.
        m_scaleNormal = true;
        if (m_scaleNormal)
        {
            m_scaleNormal = false;
            transform.localScale *= m_scaleRatio;
            // This must be stored before BlinkAnimation starts, since the blink compares the
            // current shader against it.
            m_originalShader = m_render.material.shader;
            BlinkAnimation();

            // 创建闪光的效果。
            if (m_vfx == null)
            {
                m_vfx = Instantiate(m_vfxPowerUp) as GameObject;
                if (m_vfx != null)
                {
                    m_vfx.transform.SetParent(transform);
                    m_vfx.transform.localScale = Vector3.one;
                    m_vfx.transform.localPosition = Vector3.up;
                }
            }

            // 播放声音。
            GetComponent<AudioSource>().PlayOneShot(m_activeSound);

            // 放慢时间。
            Time.timeScale *= m_slowTimeRatio;
            // At a ratio of 0.3, the 0.4 seconds of scaled time last about 1.3 real seconds;
            // ResetTimeScale divides by the same ratio to restore the speed.
            Invoke("ResetTimeScale", 0.4f);     // 0.4秒后恢复。

            // 创建爆炸。
            GameObject vfxActivate = Instantiate(m_vfxActivate) as GameObject;
            if (vfxActivate != null)
            {
                // 添加到身上。
                vfxActivate.transform.SetParent(transform);
                vfxActivate.transform.localScale = Vector3.one;             // 去掉父亲链上的缩放。
                vfxActivate.transform.localPosition = Vector3.one * 0.5f;   // 放在rod心脏位置。
                Destroy(vfxActivate, 1.0f);                                 // 销毁爆炸效果。
            }

            CreateVfxBG(m_scaleRatio);
        }
    }

    private void EndVfx()
    {
        if (!m_scaleNormal)
        {
            m_scaleNormal = true;
            // Dividing by m_scaleRatio reverses OnEffect's enlargement, for example 1.5 back to 1,
            // and the shader is reset in case the blink left m_newShader on.
            transform.localScale /= m_scaleRatio;
            m_render.material.shader = m_originalShader;
            if (m_vfx != null)
            {
                Destroy(m_vfx);
                m_vfx = null;
            }

            EndVfxBG();
        }
    }

    public void LoseEffect()
    {
        if (m_isEffective)
        {
            EndVfx();
            m_isEffective = false;
        }
    }

    protected override void Update()
    {
        if (m_isEffective)
        {
            // The base per-frame update only runs while the skill is effective.
            base.Update();

            if (m_host && m_host.IsDead())
            {
                LoseEffect();
            }
        }
    }

    public bool CanEat(Killer killer)
    {
        if (m_isEffective && m_eatTypes.Contains(killer.DeathCause))
        {
            // The killer's host object is eaten rather than the Killer component's own object.
            Eat(killer.Host);

            // poo.
            if (killer.DeathCause == CharacterBase.eCharacterDeathCause.DEATH_CAUSE_POO)
            {
                PlayerEventParam param = new PlayerEventParam();
                param.pe = RoDPlayerEvent.PE_EATPOO;
                // The poo event carries the GameController's current character ID, not m_host's.
                CharacterBase ch = SingletonBehaviour<GameController>.Instance().GetCharacter();
                if (ch != null)
                {
                    param.chaid = ch.GetCharacterID();
                }
                Singleton<PlayerEventMgr>.Instance().SendEvent(param);
            }

            return true;
        }
        return false;
    }

    public void Eat(GameObject food)
    {
        OnCombo();

        // 创建吃到物体的效果。
        GameObject vfxEat = Instantiate(m_vfxEat) as GameObject;
        if (vfxEat != null)
        {
            vfxEat.transform.position = food.transform.position;
            vfxEat.GetComponent<ParticleSystem>().Play();
            Destroy(vfxEat, 0.2f);
            // The eat sound plays only if the effect object was created.
            SingletonBehaviour<AudioManager>.Instance().Play(m_audioEat, vfxEat.transform);
        }

        // 吃动画。
        if (m_eatAnimation != string.Empty)
        {
            // The current animation is saved first so that it resumes looping after the eat
            // animation; an empty m_eatAnimation skips this step.
            string curAni = m_host.GetCurrentAnimation();
            m_host.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_SKILL, m_eatAnimation, false);
            m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT, curAni, true, 0.5f);  // 嘴 lock
        }

        // 干掉死亡标记。
        Destroy(food);
    }

    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        // 在特定房间才清除。
        if (m_effectiveRooms.Contains(roomType))
        {
            // Keeps the skill when entering any room type listed in m_effectiveRooms.
            return true;
        }
        return false;
    }

    public void OnTriggerCall(Collider2D collider)
    {
        if (m_isEffective)
        {
            if (m_discoverAnimation != string.Empty)
            {
                Killer killer = collider.GetComponent<Killer>();
                // The discovery animation plays only for a Killer whose death cause is edible, and
                // only when m_discoverAnimation is set.
                if (killer && m_eatTypes.Contains(killer.DeathCause))
                {
                    string curAni = m_host.GetCurrentAnimation();
                    m_host.SetAnimation(m_discoverAnimation, false);
                    m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT, curAni, true, 0.0f);
                }
            }
        }
    }
}
