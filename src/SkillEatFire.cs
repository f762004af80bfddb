/*
 * Adds fire visuals to an eat-killer skill: a flame at the host's feet plays when the host turns
 * upside down and stops m_vfxScaleTime seconds after the last Show. OnLaunch creates the flame as
 * a stopped child and caches the particle systems. Handstand and Stand only act after launch; they
 * flip the handstand flag and show or hide the flame. Update counts down the flame time, eaten
 * food is destroyed, and ending the effect also removes the flame object.
 */
using UnityEngine;

public class SkillEatFire : SkillEffectKiller
{
    protected ParticleSystem m_vfxParticle                  = null;
    protected bool m_showCrazyFire                          = false;
    [SerializeField] private GameObject m_vfxHandstand      = null;
    protected GameObject m_vfxHands                         = null;
    protected bool m_handstand                              = false;
    protected ParticleSystem m_vfxHandsParticle             = null;

    public float m_vfxScaleTime                             = 1.0f;         // 火焰buff 效果持续时间
    public float m_rotateTime                               = 0.5f;         // 倒立或站立转体时间
    /// <summary>
    /// Show sets this to m_vfxScaleTime, and Update counts it down only while the flame is shown.
    /// </summary>
    protected float m_vfxScaleTimer                         = -1;
    protected float m_vfxScaleRatio                         = 2.0f;

    [SerializeField] private string m_floatAnimation        = "skill1";
    [SerializeField] private string m_fallAnimation         = "skill2";

    public string FloatAnimation
    {
        get { return m_floatAnimation; }
    }

    public string FallAnimation
    {
        get { return m_fallAnimation; }
    }

    protected override void OnLaunch()
    {
        base.OnLaunch();

        // 火在脚下的效果
        if (m_vfxHandstand)
        {
            m_vfxHands = Instantiate(m_vfxHandstand) as GameObject;
            if (m_vfxHands != null)
            {
                m_vfxHands.transform.SetParent(transform);
                m_vfxHands.transform.localScale = Vector3.one;
                // The flame sits one unit up in the host's local space and stays stopped until
                // Show plays it.
                m_vfxHands.transform.localPosition = Vector3.up;
                m_vfxHandsParticle = m_vfxHands.GetComponent<ParticleSystem>();
                m_vfxHandsParticle.Stop();
            }
        }

        // 吃金刚鱼的效果
        if (m_vfxInstance)
        {
            m_vfxParticle = m_vfxInstance.GetComponent<ParticleSystem>();
        }
    }

    protected override void OnEffect(GameObject food)
    {
        base.OnEffect(food);
        // The food object is destroyed after the base handling has run on it.
        Destroy(food);
    }

    /// <summary>
    /// 结束视效
    /// </summary>
    protected override void EndVfx()
    {
        // Both the flame removal and base.EndVfx are skipped when m_scaleNormal is already true.
        if (!m_scaleNormal)
        {
            if (m_vfxHands != null)
            {
                Destroy(m_vfxHands);
                m_vfxHands = null;
            }

            base.EndVfx();
        }
    }

    protected override void CreateVfxBG(float scaleRatio)
    {
        base.CreateVfxBG(scaleRatio);

        // 在屏幕里将火吃rod的效果移动到rod的位置上。
        if (m_emotionIcon != null)
        {
            Vector3 pos = m_emotionIcon.gameObject.transform.position;
            // Moves the icon half a unit right and 1.5 units down from where the base placed it.
            pos.x += 0.5f;
            pos.y -= 1.5f;
            m_emotionIcon.gameObject.transform.position = pos;
        }
    }

    /// <summary>
    /// Needs both particle systems; a repeated Show only restarts the countdown without replaying
    /// the particles.
    /// </summary>
    private void Show()
    {
        // 有火焰效果，显示出來
        if (m_vfxParticle && m_vfxHandsParticle)
        {
            // 如果火焰buff已经激活，延长闪光时间
            if (m_showCrazyFire)
            {
                m_vfxScaleTimer = m_vfxScaleTime;
            }
            else
            {
                m_vfxHandsParticle.Play();
                m_vfxScaleTimer = m_vfxScaleTime;
                m_showCrazyFire = true;
            }
        }
    }

    private void Hide()
    {
        if (m_vfxParticle && m_vfxHandsParticle)
        {
            if (m_showCrazyFire)
            {
                m_showCrazyFire = false;
                m_vfxHandsParticle.Stop();
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // 火焰闪光效果时间到，将火焰熄灭
        if (m_isLaunch && m_showCrazyFire)
        {
            // Counts scaled time: with m_vfxScaleTime 1.0, the flame stops on the first frame more
            // than one second after the last Show, even if the host is still upside down.
            m_vfxScaleTimer -= Time.deltaTime;
            if (m_vfxScaleTimer < 0)
            {
                Hide();
            }
        }
    }

    private void FreshStandAnimation()
    {
        // Rotation is only adjusted while the host is in STATE_FALL.
        if (m_host && m_host.GetState() != CharacterBase.eCharacterState.STATE_FALL)
        {
            return;
        }

        float zOffset = m_host.transform.localRotation.eulerAngles.z;
        if (m_handstand)
        {
            if (zOffset > 180.0f && zOffset <= 270.0f)
            {
                // The turn rate is 90 / m_rotateTime degrees per second, so at 0.5 a 90-degree
                // turn takes half a second; any angle outside (180, 270] is set straight to -180.
                m_host.transform.Rotate(new Vector3(0.0f, 0.0f, -90.0f / m_rotateTime * Time.deltaTime));
            }
            else
            {
                m_host.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -180.0f);
            }
        }
        else
        {
            if (zOffset >= 180.0f && zOffset < 270.0f)
            {
                // Standing turns the other way, from 180 toward 270, then sets -90, the same angle
                // as 270 in eulerAngles.
                m_host.transform.Rotate(new Vector3(0.0f, 0.0f, 90.0f / m_rotateTime * Time.deltaTime));
            }
            else
            {
                m_host.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
            }
        }
    }

    public void Handstand()
    {
        if (!m_isLaunch)
        {
            return;
        }

        // Already upside down: returning here means Show runs only once per change of posture.
        if (m_handstand)
        {
            return;
        }

        m_handstand = true;
        Show();
    }

    public void Stand()
    {
        if (!m_isLaunch)
        {
            return;
        }

        // Already upright: Hide runs only when the host leaves a handstand.
        if (!m_handstand)
        {
            return;
        }

        m_handstand = false;
        Hide();
    }
}
