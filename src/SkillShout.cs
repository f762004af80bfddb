using UnityEngine;

/// <summary>
/// While the player holds the screen the character shouts; a shout can only come again after
/// m_interval seconds.
/// </summary>
public class SkillShout : SkillBase
{
    [SerializeField] private AudioClip[] m_audioShouts;
    public float m_interval = 2.0f;

    protected float m_lastShoutTime = float.MinValue;

    /// <summary>
    /// Shouts if the last shout is at least m_interval ago.
    /// </summary>
    public void CanSound()
    {
        if (Time.time - m_lastShoutTime < m_interval)
            return;
        m_lastShoutTime = Time.time;

        if (m_audioShouts != null && m_audioShouts.Length > 0)
        {
            AudioClip clip = m_audioShouts[Random.Range(0, m_audioShouts.Length)];
            SingletonBehaviour<AudioManager>.Instance().Play(clip, transform);
        }
    }
}
