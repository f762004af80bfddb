using UnityEngine;

/// <summary>
/// Brings the character back after a death. As a ghost it comes back once, always (revive for
/// skill); with a reaper roulette a wheel first decides, with the chance m_ratio, whether it comes
/// back (revive for reaper) or the death stands.
/// </summary>
public class SkillRevive : SkillBase
{
    // The reaper's wheel (a Roulette); without one the revive is the ghost's.
    public GameObject m_roulettePrefab;
    // Chance that the roulette lands on revive; the skill level's "Ratio" overrides it.
    public float m_ratio = 0.5f;
    public GameObject m_vfxRevive;
    [SerializeField] private AudioClip m_audioRevive;
    // How long the revived character stays in the revive state before it runs again.
    public float m_reviveTime = 1.0f;
    public float m_scaleRatio = 1.5f;

    protected bool m_isUsed = false;
    protected bool m_isReviving = false;
    protected bool m_rouletteResult = false;
    protected CharacterBase m_host;

    public bool IsUsed { get { return m_isUsed; } }

    void Start()
    {
        m_host = GetComponent<CharacterBase>();
        float ratio;
        if (TryGetSkillLevelValue("Ratio", out ratio))
        {
            m_ratio = ratio;
        }
    }

    /// <summary>
    /// True on the dead character from the moment its revive starts; the controller reads it on
    /// the old copy to know that the new copy is a revive.
    /// </summary>
    public bool IsReveving()
    {
        return m_isReviving;
    }

    public void SetUsed()
    {
        m_isUsed = true;
    }

    /// <summary>
    /// Called by the dying character instead of finishing its death.
    /// </summary>
    public void Revive()
    {
        if (m_isUsed || m_isReviving)
            return;

        m_isReviving = true;
        MissionManager.OnEvent(MissionEvent.TriggerSkill, 1);

        if (m_roulettePrefab == null)
        {
            Helper.GetGameController().ReviveGameForSkill();
            return;
        }

        // The outcome is drawn before the wheel spins; the wheel only shows it.
        m_rouletteResult = Random.Range(0.0f, 1.0f) <= m_ratio;
        Roulette roulette = (Instantiate(m_roulettePrefab) as GameObject).GetComponent<Roulette>();
        if (roulette == null)
        {
            RouletteOnStop();
            return;
        }

        GameObject uiInfo = Helper.GetUIManager() != null ? Helper.GetUIManager().FindUI("UIInfo") : null;
        if (uiInfo != null)
        {
            roulette.transform.SetParent(uiInfo.transform);
            roulette.transform.localPosition = Vector3.zero;
        }
        roulette.Init(m_rouletteResult, this);
    }

    /// <summary>
    /// The roulette has landed: a hit revives, a miss lets the death finish.
    /// </summary>
    public void RouletteOnStop()
    {
        if (m_rouletteResult)
        {
            Helper.GetGameController().ReviveGameForReaper();
        }
        else
        {
            m_isReviving = false;
            m_isUsed = true;
            if (m_host != null)
            {
                m_host.FinishDying();
            }
        }
    }

    /// <summary>
    /// Plays on the new copy when it appears.
    /// </summary>
    public void ReviveVfx()
    {
        if (m_vfxRevive != null)
        {
            GameObject vfx = Instantiate(m_vfxRevive) as GameObject;
            vfx.transform.SetParent(transform);
            vfx.transform.localScale = Vector3.one;
            vfx.transform.localPosition = Vector3.up * 0.5f;
            Destroy(vfx, 2.0f);
        }
        SingletonBehaviour<AudioManager>.Instance().Play(m_audioRevive, transform);
        CreateVfxBG(m_scaleRatio);
    }

    /// <summary>
    /// The new copy is back at the room start in the revive state; after m_reviveTime it runs.
    /// </summary>
    public void RewindFinish()
    {
        CancelInvoke("FinishRevive");
        Invoke("FinishRevive", m_reviveTime);
    }

    private void FinishRevive()
    {
        EndVfxBG();
        CharacterBase host = GetComponent<CharacterBase>();
        if (host != null && host.GetState() == CharacterBase.eCharacterState.STATE_REVIVE)
        {
            host.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
        }
    }
}
