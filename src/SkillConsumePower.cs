/*
 * A combo skill that destroys lasers: StartActive enlarges the host, blinks its shader, plays
 * sound and effects, briefly slows time and shows the backlight; while enabled, each laser touched
 * blows up, scores a combo and sends a deactivate-laser event. EndActive, also called when the
 * host dies, undoes the scale, shader, text, effects and backlight. Both calls are guarded by
 * m_enable, so a repeated start or end does nothing.
 */
using UnityEngine;

public class SkillConsumePower : SkillCombo {
    public float m_scaleRatio = 1.5f;   // 缩放比例
    public float m_slowTimeRatio = 0.3f;    // 时间流淌速度
    public Shader m_newShader;
    public AudioClip m_activeSound;

    public GameObject m_vfxPowerUp;
    public GameObject m_vfxActivate;
    public GameObject m_vfxBlast;

    protected bool m_enable = false;
    protected Shader m_originalShader;
    protected CharacterBase m_host;
    protected GameObject m_vfx;

    protected bool m_performNormal = true;

    protected override void Start()
    {
        base.Start();
        
        m_host = GetComponentInParent<CharacterBase>();
        // The base Start took this object's renderer; it is replaced by the host's, which the
        // blink, the text position and the shader restore use.
        m_render = m_host.GetComponent<Renderer>();
        m_originalShader = m_render.material.shader;

    }

    protected override void Update()
    {
        if (m_enable)
        {
            // The combo timer and text only advance while the skill is enabled.
            base.Update();

            // 人死了，技能也会结束
            if (m_host && m_host.IsDead())
            {
                EndActive();
            }
        }
    }

    // 闪烁的动画
    private void BlinkAnimation()
    {
        // Toggles between the two shaders every 0.1 seconds and stops once m_performNormal is true
        // again, leaving EndVfx to restore the original shader.
        if (!m_performNormal)
        {
            if (m_render.material.shader == m_originalShader)
            {
                m_render.material.shader = m_newShader;
            }
            else
            {
                m_render.material.shader = m_originalShader;
            }

            this.Invoke("BlinkAnimation", 0.1f);
        }
    }

    public void StartActive()
    {
        if (m_enable)
        {
            return;
        }

        m_enable = true;

        m_performNormal = true;
        if (m_performNormal)
        {
            m_performNormal = false;

            // body 变大
            m_host.transform.localScale = m_host.transform.localScale * m_scaleRatio;

            // 衣服闪烁
            BlinkAnimation();

            // 生成vfx
            if (m_vfx == null)
            {
                m_vfx = GameObject.Instantiate<GameObject>(m_vfxPowerUp);
                if (m_vfx != null)
                {
                    m_vfx.transform.SetParent(transform);
                    m_vfx.transform.localScale = Vector3.one;
                    m_vfx.transform.localPosition = Vector3.up;
                }
            }

            // 生成声音
            GetComponent<AudioSource>().PlayOneShot(m_activeSound);

            // 减慢时间的流逝
            Time.timeScale *= m_slowTimeRatio;

            Invoke("ResetTimeScale",0.4f);

            // 开始的特效
            GameObject vfxActivateInst = GameObject.Instantiate<GameObject>(m_vfxActivate);
            if(vfxActivateInst != null)
            {
                vfxActivateInst.transform.SetParent(transform);
                vfxActivateInst.transform.localScale = Vector3.one;
                vfxActivateInst.transform.localPosition = Vector3.one * 0.5f;
                Destroy(vfxActivateInst, 1.0f);
            }

            // Passing m_scaleRatio makes the backlight 20 times 1.5, that is 30, with the
            // defaults.
            CreateVfxBG(m_scaleRatio);
        }
    }

    private void ResetTimeScale()
    {
        Time.timeScale /= m_slowTimeRatio;
    }

    private void EndVfx()
    {
        if (!m_performNormal)
        {
            m_performNormal = true;

            // body 恢复
            m_host.transform.localScale = m_host.transform.localScale / m_scaleRatio;

            // 恢复shader
            m_render.material.shader = m_originalShader;

            //  animation
            m_host.SetAnimation("run", true);

            // 删除text
            m_textShow.gameObject.SetActive(false);

            // 删除vfx
            if (m_vfx != null)
            {
                Destroy(m_vfx);
                m_vfx = null;
            }

            EndVfxBG();
        }
    }

    /// <summary>
    /// Clearing m_enable after EndVfx lets a later StartActive run the full start again.
    /// </summary>
    public void EndActive()
    {
        if (!m_enable)
        {
            return; 
        }

        EndVfx();
        m_enable = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!m_enable)
        {
            return;
        }

        // 激光
        if (other.CompareTag("Laser"))
        {
            KillerLaser laser = other.GetComponent<KillerLaser>();
            if (laser != null)
            {
                // 播放爆炸特效
                GameObject goBlast = GameObject.Instantiate<GameObject>(m_vfxBlast);
                if (goBlast != null)
                {
                    goBlast.transform.SetParent(this.transform);
                    goBlast.transform.localScale = Vector3.one;
                    goBlast.transform.localPosition = new Vector3(-0.1f, 1, 1);
                    Destroy(goBlast, goBlast.GetComponent<ParticleSystem>().duration);
                }

                laser.PreDestroy();

                // Each destroyed laser counts as a hit, so a second laser within the hold time
                // awards 20 points by default.
                OnCombo();

                // 收集道具: 取消激光发射
                PlayerEventParam param = new PlayerEventParam();
                param.pe = RoDPlayerEvent.PE_DEACTIVATELASER;
                if (m_host != null)
                {
                    param.chaid = m_host.GetCharacterID();
                }
                Singleton<PlayerEventMgr>.Instance().SendEvent(param);
            }
        }
    }

    // 是否在当前页面下技能有效
    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        if (roomType == RoomManager.RoomType.LASER_ROOM)
        {
            return true;
        }

        return false;
    }
}
