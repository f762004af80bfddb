/*
 * Plays a sequence of comic panels with background music and then destroys itself. Awake shows the
 * first panel, hides the rest and fades the music in. Update moves to the next panel every
 * kSwitchInterval seconds through GoForward, and it also steps the timed tk2dSprite fades queued
 * in m_fades. After the last panel, the music fades out and OnCompleted raises onComplete before
 * destroying the object. The first tap anywhere only reveals the skip button, and that button ends
 * the sequence at once through OnCompleted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class UIComic : MonoBehaviour, IPointerClickHandler
{
    public delegate void OnComplete();

    public OnComplete onComplete;

    [SerializeField]
    private GameObject[] m_comics;

	[SerializeField]
	private Button m_btnSkip;

    [SerializeField]
    private float kSwitchInterval = 3f;
    [SerializeField]
    private float kClickInterval = 1.5f;

    [SerializeField]
    private float kFadeOutDuration = 3f;
    [SerializeField]
    private float kFadeInDuration = 0.75f;

    /// <summary>
    /// Matches m_comics by index. An entry is null for a panel without an Animator, which is why
    /// each use checks it.
    /// </summary>
    private List<Animator> m_animators = new List<Animator>();

    /// <summary>
    /// Runs from 0 to m_comics.Length + 1. The last value marks that the music fade-out has already
    /// started.
    /// </summary>
    private int m_curIndex = 0;
    private float m_clickTimer = 0f;
    private float m_switchTimer = 0f;

    [SerializeField]
    private AudioClip m_music;
    private bool m_isSkipped;

    /// <summary>
    /// The setter keeps the skip button's visibility equal to the flag.
    /// </summary>
    private bool IsSkipped
    {
        get
        {
            return m_isSkipped;
        }

        set
        {
            m_isSkipped = value;
            m_btnSkip.gameObject.SetActive(m_isSkipped);
        }
    }
    private AudioSource audioBGM;
    void Awake()
    {
        // Every panel is activated so its components can be faded. Panel 0 becomes visible at once
        // with its Animator enabled, and the others are set to alpha 0; their animators are
        // enabled later, when GoForward reaches them.
        for (int i = 0; i < m_comics.Length; i++)
        {
            m_comics[i].SetActive(true);
            m_animators.Add(m_comics[i].GetComponent<Animator>());
            if (i == 0)
            {
                FadeIn(m_comics[i], 0f);

                Animator anim = m_animators[i];
                if(anim)
                {
                    anim.enabled = true;
                }
            }
            else
            {
                FadeOut(m_comics[i], 0f);
            }
        }

        audioBGM = Helper.PlayBGM(m_music);

        StartCoroutine("AudioFaceIn");

        IsSkipped = false;
    }

    /// <summary>
    /// Raises the volume from 0 back to its starting level, adding a thirtieth of that level every
    /// 0.1 s, so about 3 s in all. From a level of 1, each step adds about 0.033.
    /// </summary>
    IEnumerator AudioFaceIn()
    {
        if (audioBGM != null)
        {
            float begin = 0f;
            float end = audioBGM.volume;
            audioBGM.volume = 0f;
            while (audioBGM.volume < end)
            {
                audioBGM.volume += ((end - begin) / 30f);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Subtracts a fifteenth of the starting volume every 0.1 s, about 1.5 s in all, then calls
    /// OnCompleted. From 0.6, each step subtracts 0.04.
    /// </summary>
    IEnumerator AudioFaceOut()
    {
        if (audioBGM != null)
        {
            float begin = audioBGM.volume;
            float end = 0f;
            while (audioBGM.volume > end)
            {
                audioBGM.volume += ((end - begin) / 15f);
                yield return new WaitForSeconds(0.1f);
            }

            OnCompleted();
        }
    }

    private struct Tk2dFade
    {
        public tk2dSprite sprite;
        public float alpha;
        public float alphaSpeed;
    }

    private List<Tk2dFade> m_fades = new List<Tk2dFade>();

    void Update()
    {
        // Both timers use scaled time, so panels stop advancing while Time.timeScale is 0. The
        // fades below use unscaled time and keep running.
        m_clickTimer += Time.deltaTime;
        m_switchTimer += Time.deltaTime;

        if (m_switchTimer >= kSwitchInterval)
        {
            GoForward();
        }

        // An entry is dropped once alpha has passed its target in the direction of travel.
        // Decrementing i makes the loop revisit the entry that slid into the freed slot.
        for (int i = 0; i < m_fades.Count; ++i)
        {
            Tk2dFade fade = m_fades[i];
            Color color = fade.sprite.color;
            if (fade.alphaSpeed > 0)
            {
                if (color.a > fade.alpha)
                {
                    m_fades.RemoveAt(i);
                    --i;
                    continue;
                }
            }
            else
            {
                if (color.a < fade.alpha)
                {
                    m_fades.RemoveAt(i);
                    --i;
                    continue;
                }
            }
            color.a += fade.alphaSpeed * Time.unscaledDeltaTime;
            fade.sprite.color = color;
        }
    }

    /// <summary>
    /// Does nothing until kClickInterval has passed since the last advance. With 3 panels, the
    /// index goes 0→1, then 1→2, then 2→3; at 3 it starts AudioFaceOut and becomes 4, after which
    /// calls only reset the timers.
    /// </summary>
    private void GoForward()
    {
        if (m_clickTimer < kClickInterval)
        {
            return;
        }

        m_clickTimer = 0f;
        m_switchTimer = 0f;

        if (m_curIndex < m_comics.Length)
        {
            FadeOut(m_comics[m_curIndex], kFadeOutDuration);
            ++m_curIndex;
        }

        if (m_curIndex < m_comics.Length)
        {
            FadeIn(m_comics[m_curIndex], kFadeInDuration);

            Animator anim = m_animators[m_curIndex];
            if (anim)
            {
                anim.enabled = true;
            }
        }
        else if (m_curIndex == m_comics.Length)
        {
            StartCoroutine("AudioFaceOut");
            m_curIndex++;
        }

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!IsSkipped)
        {
            IsSkipped = true;
        }
    }

    /// <summary>
    /// Reached from the skip button or at the end of AudioFaceOut. The volume is reset to 1, or 0
    /// when music is muted, so the source is not left faded.
    /// </summary>
    void OnCompleted()
    {
		m_btnSkip.gameObject.SetActive(false);
        if (audioBGM != null)
        {
            audioBGM.Stop();
            audioBGM.volume = Global.IsMuteMusic ? 0 : 1;
        }
        StopCoroutine("AudioFaceIn");
        StopCoroutine("AudioFaceOut");
        if (onComplete != null)
        {
            // The callback runs after this object's music stops, so music it starts keeps playing.
            onComplete();
        }
        Destroy(gameObject);
    }

    void FadeIn(GameObject comic, float duration)
    {
        if (comic == null)
        {
            return;
        }
        FadeAlpha(comic, 1f, duration);

        // The event name uses the 1-based panel number. By the time this runs, GoForward has
        // already advanced m_curIndex to the new panel.
        if (Global.loginCount == 0)
        {
            //Google Analytics
            StatisticsAnalytics.CustomEvent("UIComic_" + (m_curIndex + 1));
        }
    }

    void FadeOut(GameObject comic, float duration)
    {
        if (comic == null)
        {
            return;
        }
        FadeAlpha(comic, 0f, duration);
    }

    /// <summary>
    /// UI Graphics take the target alpha at once, whatever the duration. A tk2dSprite with a
    /// positive duration is queued at a rate of distance over time, for example 1→0 over 3 s gives
    /// -0.333 per second. A sprite already at the target is skipped.
    /// </summary>
    void FadeAlpha(GameObject comic, float alpha, float duration)
    {
        if (comic == null)
        {
            return;
        }
        var components = comic.GetComponentsInChildren<Component>();
        if (components == null)
        {
            return;
        }
        foreach (var component in components)
        {
            if(component != null && component is UnityEngine.UI.Graphic)
            {
                (component as UnityEngine.UI.Graphic).CrossFadeAlpha(alpha, 0f, true);
                continue;
            }
            if (component != null && component is tk2dSprite)
            {
                var sprite = component as tk2dSprite;
                if (duration <= 0f)
                {
                    Color color = sprite.color;
                    color.a = alpha;
                    sprite.color = color;
                }
                else
                {
                    Tk2dFade fade;
                    fade.sprite = sprite;
                    fade.alpha = alpha;
                    fade.alphaSpeed = (alpha - sprite.color.a) / duration;
                    if (fade.alphaSpeed != 0)
                    {
                        m_fades.Add(fade);
                    }
                }
            }
        }

    }

	public void OnClickBtnSkip()
    {
        OnCompleted();
    }

}
