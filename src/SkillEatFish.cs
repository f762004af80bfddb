/*
 * Lets the host eat killer fish and piranhas for a while, with an enlarged body, effects and a
 * short slow-motion on activation. StartActive schedules OnStartActive after m_skillActivateDelay,
 * but only in rooms with ID 2 or 6, and not while a Skill72ChangeFake can restore. OnStartActive
 * scales the object, spawns effects, plays a sound and slows time. CanEat and Eat destroy tagged
 * fish with an effect and a combo, and send an event for killer fish. EndActive, also triggered
 * when the host dies, restores scale, shader and effects and ends the UI countdown.
 */
using UnityEngine;

public class SkillEatFish : SkillCombo
{
    public AudioClip m_activeSound;
    public Shader m_newShader;
    public GameObject m_vfxPowerUp;
    public GameObject m_vfxActivate;
    public GameObject m_vfxEatFish;
    [SerializeField] protected AudioClip m_audioEffect;

    /// <summary>
    /// m_enable gates Update, eating and the eat animation; it only becomes true when the delayed
    /// OnStartActive runs.
    /// </summary>
    protected bool m_enable = false;
    protected bool m_scaleNormal = true;
    protected Shader m_originalShader;

    protected CharacterBase m_host;
    protected GameObject m_vfx = null;

    [SerializeField] private string m_eatAnimation = "swim_eat";
    public float m_scaleRatio = 1.5f;
    public float m_slowTimeRatio = 0.3f;

    protected override void Start()
    {
        base.Start();
        // The host is searched for on this object and its parents.
        m_host = GetComponentInParent<CharacterBase>();
        if (m_host == null)
        {
            Debug.LogError("not found character !!!");
        }
    }

    protected override void Update()
    {
        if (m_enable)
        {
            // The base per-frame update is skipped entirely while inactive.
            base.Update();

            if (m_host && m_host.IsDead())
            {
                EndActive();
            }
        }
    }

    private void BlinkAnimation()
    {
    }

    public void StartActive()
    {
        // The IsInvoking check stops a second request during the activation delay from scheduling
        // a second activation.
        if (m_enable || IsInvoking("OnStartActive"))
            return;

        // If is the fish, do not let skill take effect.
        Skill72ChangeFake changer = GetComponent<Skill72ChangeFake>();
        if (changer && changer.CanRestore())
            return;

        Room curRoom = Helper.GetGameController().GetActiveRoom();
        if (curRoom != null)
        {
            int roomId = curRoom.GetRoomID();
            // Activation is limited to active rooms whose ID is 2 or 6; in any other room the call
            // does nothing.
            if (roomId == 2 || roomId == 6)
            {
                Invoke("OnStartActive", m_skillActivateDelay);
            }
        }
    }

    private void OnStartActive()
    {
        m_enable = true;
        // m_scaleNormal is forced true just before the check, so the block below always runs on
        // activation.
        m_scaleNormal = true;
        if (m_scaleNormal)
        {
            m_scaleNormal = false;
            // With m_scaleRatio 1.5 a scale of 1 becomes 1.5; EndVfx divides by the same ratio, so
            // the ratio must not change while the skill is active.
            transform.localScale *= m_scaleRatio;
            // The shader is saved here so that EndVfx can put it back.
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
            // Slow motion is undone by dividing by the same ratio: 1.0 * 0.3 = 0.3, then 0.3 / 0.3
            // = 1.0. Invoke delays run in scaled time, so at 0.3 speed this 0.3-second wait lasts
            // about one real second.
            Invoke("ResetTimeScale", 0.3f);     // 0.3秒后恢复。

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

    private void ResetTimeScale()
    {
        Time.timeScale /= m_slowTimeRatio;

        // Hides the background effect once normal speed returns; this requires CreateVfxBG to have
        // set m_vfxBg.
        FadeInOut fadeInOut = m_vfxBg.GetComponent<FadeInOut>();
        if (fadeInOut)
        {
            fadeInOut.Hide();
        }
    }

    private void EndVfx()
    {
        if (!m_scaleNormal)
        {
            m_scaleNormal = true;
            // Reverses the enlargement from OnStartActive; the m_scaleNormal guard makes sure it
            // is divided only once.
            transform.localScale /= m_scaleRatio;
            m_render.material.shader = m_originalShader;
            if (m_vfx != null)
            {
                Destroy(m_vfx);
                m_vfx = null;
            }
            EndVfxBG();

            // 特殊处理freebie 的buff显示
            UIManager uiMgr = Helper.GetUIManager();
            if (uiMgr != null)
            {
                // Ends the countdown on the UIInfo panel, if that UI is found.
                GameObject infoObj = uiMgr.FindUI("UIInfo");
                if (infoObj != null)
                {
                    UIInfo info = infoObj.GetComponent<UIInfo>();
                    if (info != null)
                    {
                        info.EndCountDown();
                    }
                }
            }
        }
    }

    public void EndActive()
    {
        if (m_enable)
        {
            EndVfx();
            m_enable = false;
        }
    }

    public bool CanEat(Killer killer)
    {
        if (m_enable)
        {
            // Only the KillerFish and Piranha tags are eaten, and true is returned only when the
            // killer was eaten here.
            if (killer.gameObject.CompareTag("KillerFish") || killer.gameObject.CompareTag("Piranha"))
            {
                Eat(killer.gameObject);
                return true;
            }
        }

        return false;
    }

    public void OnTriggerCall(Collider2D killer)
    {
        if (m_enable)
        {
            if (killer.gameObject.CompareTag("KillerFish") || killer.gameObject.CompareTag("Piranha"))
            {
                // Plays the eat animation once, then queues a looping swim.
                m_host.SetAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT, m_eatAnimation, false);
                m_host.AddAnimation(CharacterBase.eAnimationPriority.PRIORITY_DEFAULT, "swim", true);
            }
        }
    }

    public void Eat(GameObject food)
    {
        OnCombo();
        // Only killer fish send the eat-eels event, and the character ID is left unset when there
        // is no host.
        if (food.CompareTag("KillerFish"))
        {
            PlayerEventParam param = new PlayerEventParam();
            param.pe = RoDPlayerEvent.PE_EATEELS;
            if (m_host != null)
            {
                param.chaid = m_host.GetCharacterID();
            }
            Singleton<PlayerEventMgr>.Instance().SendEvent(param);
        }

        GameObject vfxEatFish = Instantiate(m_vfxEatFish) as GameObject;
        if (vfxEatFish != null)
        {
            vfxEatFish.transform.position = food.transform.position;
            vfxEatFish.GetComponent<ParticleSystem>().Play();
            // The eat effect is placed at the food and destroyed after 0.2 seconds; its transform
            // is also passed to the AudioManager below.
            Destroy(vfxEatFish, 0.2f);
        }
        Destroy(food);
        if (m_audioEffect)
        {
            SingletonBehaviour<AudioManager>.Instance().Play(m_audioEffect, vfxEatFish.transform);
        }
    }

    public override bool IsEffectiveNextRoom(RoomManager.RoomType roomType)
    {
        // 在特定房间才清除。
        if (roomType == RoomManager.RoomType.FISH_TANK
            || roomType == RoomManager.RoomType.PIRANHA_TANK)
        {
            // Keeps the skill when entering fish tanks or piranha tanks.
            return true;
        }
        return false;
    }
}
