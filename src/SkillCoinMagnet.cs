/*
 * Coin magnet placed under a character: when a Coin-tagged collider enters its trigger, it starts
 * the coin following the host, plays the magnet sound if it is not already playing and shows a
 * short magnet effect.
 */
using UnityEngine;

public class SkillCoinMagnet : MonoBehaviour {
    public AudioClip m_sfxMagnet;

    protected CharacterBase m_host;
    protected GameObject m_vfx;

    protected AudioSource m_kAudioSource;

    void Start()
    {
        Init();
    }

    void Init()
    {
        m_host = GetComponentInParent<CharacterBase>();
        m_kAudioSource = GetComponent<AudioSource>();
        if (m_kAudioSource)
        {
            m_kAudioSource.clip = m_sfxMagnet;
        }
    }

    void DeleteVfx()
    {
        if (m_vfx != null)
        {
            Destroy(m_vfx);
            m_vfx = null;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // A dead host only blocks collection while its object is active; an inactive or missing
        // host lets coins through.
        if (m_host != null && m_host.gameObject.activeInHierarchy && m_host.IsDead())
        {
            return;
        }

        if (other.gameObject.CompareTag("Coin"))
        {
            // 启动一个vfx
            if (m_vfx == null)
            {
                // At most one effect exists at a time; it removes itself after 1.5 seconds, after
                // which the next coin can spawn another.
                m_vfx = Instantiate(Resources.Load("VFX/Characters/VFXMagnet")) as GameObject;
                if (m_vfx != null)
                {
                    m_vfx.transform.SetParent(this.transform);
                    m_vfx.transform.localScale = Vector3.one;
                    m_vfx.transform.localPosition = Vector3.zero;

                    Invoke("DeleteVfx", 1.5f);
                }
            }

            // 启动声音
            if (m_sfxMagnet && m_kAudioSource && !m_kAudioSource.isPlaying)
            {
                m_kAudioSource.Play();
            }

            other.gameObject.GetComponent<CoinFollow>().StartFollow(m_host, 10);
        }
    }
}
