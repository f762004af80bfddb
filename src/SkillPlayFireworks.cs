/*
 * Start caches the host and reads the chance, IsEffective rolls against it, and TakeEffect shows
 * fireworks above the character with sound, reports a skill mission event and raises a background
 * effect that EndFireworks removes after m_showTime; TakeEffect does not check IsEffective itself.
 */
using UnityEngine;

/// <summary>
/// When the character leaves a room's action zone alive, it may celebrate with fireworks (chance
/// m_ratio, from the skill level's "Ratio").
/// </summary>
public class SkillPlayFireworks : SkillBase
{
    public GameObject m_vfxFireworks;
    [SerializeField] private AudioClip m_audioFireworks;
    public float m_ratio = 1.0f;
    public float m_scaleRatio = 1.5f;
    public float m_showTime = 1.5f;

    protected CharacterBase m_host;

    void Start()
    {
        m_host = GetComponent<CharacterBase>();
        float ratio;
        if (TryGetSkillLevelValue("Ratio", out ratio))
        {
            m_ratio = ratio;
        }
    }

    public bool IsEffective()
    {
        if (m_host == null || m_host.IsDead())
            return false;
        // The float roll includes both ends, so a ratio of 1 always passes; 0.3 passes about 30%
        // of the time.
        return Random.Range(0.0f, 1.0f) <= m_ratio;
    }

    public void TakeEffect()
    {
        if (m_vfxFireworks != null)
        {
            GameObject vfx = Instantiate(m_vfxFireworks) as GameObject;
            vfx.transform.position = transform.position + Vector3.up * 2.0f;
            // The particles outlive the background, e.g. 3 seconds against 1.5.
            Destroy(vfx, m_showTime * 2);
        }
        SingletonBehaviour<AudioManager>.Instance().Play(m_audioFireworks, transform.position);
        MissionManager.OnEvent(MissionEvent.TriggerSkill, 1);

        CreateVfxBG(m_scaleRatio);
        // A repeat call restarts the timer, so an earlier pending end cannot cut the new
        // background short.
        CancelInvoke("EndFireworks");
        Invoke("EndFireworks", m_showTime);
    }

    private void EndFireworks()
    {
        EndVfxBG();
    }
}
