/*
 * While the skill exists, an effect is attached to the main camera and the background music is
 * routed to another mixer group, and both are undone on destroy. Init runs once from Start: it
 * instantiates m_dreamland as a child of the camera, then restarts the global AudioSource on
 * m_audioMixer.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SkillDreamland : SkillBase
{
    public GameObject m_dreamland;
    public Vector3 m_offset                             = Vector3.zero;

    public AudioMixerGroup m_audioMixer                 = null;

	// Use this for initialization
	void Start ()
    {
        Init();
	}

    /// <summary> one-shot. </summary>
    void Init()
    {
        GameObject camera = Camera.main.gameObject;
        GameObject dreamland = Instantiate(m_dreamland) as GameObject;
        if (camera && dreamland)
        {
            dreamland.transform.SetParent(camera.transform);
            dreamland.transform.localPosition = m_offset;
            dreamland.transform.localScale = Vector3.one;
        }

        // 改变背景音乐的混音器。
        GameObject global = Singleton<GameManager>.Instance().GetGlobal();
        if (global)
        {
            global.GetComponent<AudioSource>().outputAudioMixerGroup = m_audioMixer;
            global.GetComponent<AudioSource>().Play();
        }
    }

    void OnDestroy()
    {
        // Cleanup finds the effect by its clone name under the camera, so it only matches a prefab
        // named CameraEffectsClouds.
        Transform effect = Camera.main.gameObject.transform.Find("CameraEffectsClouds(Clone)");
        if (effect != null)
        {
            Destroy(effect.gameObject);
        }

        // 恢复背景音乐的混音器。
        GameObject global = Singleton<GameManager>.Instance().GetGlobal();
        if (global)
        {
            // A null mixer group sends the source straight to the listener, and Play restarts the
            // track from the beginning.
            global.GetComponent<AudioSource>().outputAudioMixerGroup = null;
            global.GetComponent<AudioSource>().Play();
        }
    }
}
