/*
 * Creates two fire effects on the host character and runs a three-level fire state. Init attaches
 * both to the host's "hat" bone, or to the host's own transform if there is no such bone, and
 * keeps the second one hidden as a backup. In the dark state the active fire is hidden and in the
 * light state it is shown. The bright state doubles the particle start size. LightUp, Burst,
 * Revert and PutOut each allow only one transition, and SetState passes the previous state to
 * OnStateChanged. Init has to run before any transition, because OnStateChanged uses m_fire and
 * m_particle.
 */
using UnityEngine;
using Spine;

public class AttachmentFire : MonoBehaviour
{
    [SerializeField]
    GameObject m_normalFire;

    [SerializeField]
    GameObject m_specialFire;

    protected enum eState
    {
        STATE_DARK = 0,
        STATE_LIGHT,
        STATE_BRIGHT,
    }

    protected GameObject m_fire;
    protected GameObject m_bakFire;
    protected CharacterBase m_host;
    protected ParticleSystem m_particle;

    [SerializeField]
    string m_runAnimation = "run_happy";

    /// <summary>
    /// The initial state is LIGHT so that the PutOut call in Init is a real change and hides the
    /// new fire. If it started at DARK, SetState would return early and leave the fire as it was
    /// instantiated.
    /// </summary>
    eState m_curState = eState.STATE_LIGHT;

	// Use this for initialization
	void Start () 
    {
        Init();
	}

    void Init()
    {
        // Fire objects are created only when both prefabs are assigned.
        if (m_normalFire && m_specialFire)
        {
            m_host = GetComponent<CharacterBase>();
            m_fire = GameObject.Instantiate(m_normalFire) as GameObject;
            m_bakFire = GameObject.Instantiate(m_specialFire) as GameObject;
            if (m_fire && m_bakFire && m_host)
            {
                Transform anchor = m_host.GetBone("hat");
                if (anchor == null)
                {
                    anchor = m_host.transform;
                }
                m_fire.transform.SetParent(anchor);
                m_fire.transform.localPosition = Vector3.zero;
                // PutOut runs before m_particle is assigned, and the DARK branch only touches
                // m_fire.
                PutOut();
                m_particle = m_fire.GetComponent<ParticleSystem>();
                m_bakFire.transform.SetParent(anchor);
                m_bakFire.transform.localPosition = Vector3.zero;
                m_bakFire.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Swaps the current and backup references and then shows the new current fire.
    /// </summary>
    void ReplaceFire()
    {
        GameObject t = m_fire;
        m_fire = m_bakFire;
        m_bakFire = t;
        m_fire.SetActive(true);
        m_bakFire.SetActive(false);
    }

    protected void SetState(eState state)
    {
        // Repeated states return early, so the doubling or halving of the start size is never
        // applied twice.
        if (m_curState == state)
        {
            return;
        }
        eState lastState = m_curState;
        m_curState = state;
        OnStateChanged(lastState);
    }

    void OnStateChanged(eState lastState)
    {
        switch (m_curState)
        {
            case eState.STATE_DARK:
                m_fire.SetActive(false);
                break;
            case eState.STATE_LIGHT:
                if (lastState == eState.STATE_DARK)
                {
                    m_fire.SetActive(true);
                }
                else
                {
                    // Halving undoes the doubling from BRIGHT. For example, a start size of 1
                    // becomes 2 on Burst and goes back to 1 on Revert.
                    m_particle.startSize /= 2f;
                }
                break;
            case eState.STATE_BRIGHT:
                m_particle.startSize *= 2f;
                break;
            default:
                break;
        }
    }

    public void PutOut()
    {
        if (m_fire)
        {
            SetState(eState.STATE_DARK);
        }
    }

    public void LightUp()
    {
        if (m_curState == eState.STATE_DARK)
        {
            SetState(eState.STATE_LIGHT);
        }
    }

    public void Burst()
    {
        if (m_curState == eState.STATE_LIGHT)
        {
            SetState(eState.STATE_BRIGHT);
        }
    }

    public void Revert()
    {
        if (m_curState == eState.STATE_BRIGHT)
        {
            SetState(eState.STATE_LIGHT);
        }
    }

    /// <summary>
    /// Has the Spine AnimationState event signature, and relights only on the event named
    /// "light_up".
    /// </summary>
    public void LightUpEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals("light_up"))
        {
            LightUp();
        }
    }

    public bool IsDark()
    {
        if (m_curState == eState.STATE_DARK)
        {
            return true;
        }
        return false;
    }

    public string GetRunAnimation()
    {
        return m_runAnimation;
    }

    public void SetVFX(GameObject kFire)
    {
        if (kFire)
        {
            // Only the prefab reference changes, and a null value is ignored. Init reads the
            // prefab once in Start, so a call after Start does not change the fire that is already
            // attached.
            m_normalFire = kFire;
        }
    }
}
