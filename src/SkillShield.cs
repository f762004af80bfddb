using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A shield raised when the run starts. It absorbs one hit from a killer whose death cause it can
/// block, then breaks; after m_rechargeRooms more rooms it is raised again.
/// </summary>
public class SkillShield : SkillBase
{
    public GameObject m_vfxShield;      // shown around the host while the shield is up
    public GameObject m_vfxBreak;       // played where the shield breaks
    [SerializeField] private AudioClip m_audioRaise;
    [SerializeField] private AudioClip m_audioBreak;

    // Rooms to pass after a break before the shield comes back; the skill level's "Count"
    // overrides it.
    public int m_rechargeRooms = 3;
    // Causes the shield cannot block.
    public List<CharacterBase.eCharacterDeathCause> m_unblockableTypes = new List<CharacterBase.eCharacterDeathCause>();

    protected bool m_isEffective = false;
    protected bool m_isBroken = false;
    protected int m_roomCounter = 0;
    protected GameObject m_vfx;

    void Start()
    {
        float count;
        if (TryGetSkillLevelValue("Count", out count))
        {
            m_rechargeRooms = (int)count;
        }
    }

    public bool IsEffective(CharacterBase.eCharacterDeathCause deathCause)
    {
        return m_isEffective && !m_unblockableTypes.Contains(deathCause);
    }

    /// <summary>
    /// Raises the shield; does nothing while it is already up.
    /// </summary>
    public void TakeEffect()
    {
        if (m_isEffective)
            return;

        m_isEffective = true;
        m_isBroken = false;
        m_roomCounter = 0;

        if (m_vfx == null && m_vfxShield != null)
        {
            m_vfx = Instantiate(m_vfxShield) as GameObject;
            m_vfx.transform.SetParent(transform);
            m_vfx.transform.localScale = Vector3.one;
            m_vfx.transform.localPosition = Vector3.up * 0.5f;
        }
        SingletonBehaviour<AudioManager>.Instance().Play(m_audioRaise, transform);
    }

    /// <summary>
    /// The shield breaks after absorbing a hit.
    /// </summary>
    public void LoseEffect()
    {
        if (!m_isEffective)
            return;

        m_isEffective = false;
        m_isBroken = true;
        m_roomCounter = 0;

        if (m_vfx != null)
        {
            Destroy(m_vfx);
            m_vfx = null;
        }
        if (m_vfxBreak != null)
        {
            GameObject vfx = Instantiate(m_vfxBreak) as GameObject;
            vfx.transform.position = transform.position;
            Destroy(vfx, 1.0f);
        }
        SingletonBehaviour<AudioManager>.Instance().Play(m_audioBreak, transform);
    }

    /// <summary>
    /// Called as each room starts; a broken shield comes back once m_rechargeRooms rooms passed.
    /// </summary>
    public void CountRoom(RoomBase kRoom)
    {
        if (!m_isBroken)
            return;

        m_roomCounter++;
        if (m_roomCounter >= m_rechargeRooms)
        {
            TakeEffect();
        }
    }
}
