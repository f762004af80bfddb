/*
 * Fades a sprite's alpha between m_minAlpha and m_maxAlpha through three states, with the state
 * advanced from Update. Each enable resets the alpha to the minimum and can start a fade-in. With
 * m_autoFadeOut set, a held sprite immediately starts fading out, and with m_autoDestroy set, the
 * object is destroyed once the fade-out ends.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]

public class FadeInOut : MonoBehaviour
{
	enum FadeStatus
	{
		FADEIN  = 1,
		FADEOUT = 2,
		FADEHOLD= 3,
	}
	
	[SerializeField]
	private bool	m_autoFadeIn = false;
	[SerializeField]
	private bool	m_autoFadeOut = false;
	[SerializeField]
	private bool	m_autoDestroy = true;

	public float	m_maxAlpha = 0.8f;
	public float	m_minAlpha = 0.0f;
	public float	m_fadeInTime = 0.5f;
	public float	m_fadeOutTime = 0.5f;

	protected Color						m_curColor;
	protected SpriteRenderer			m_render;
	private FadeStatus					m_fadeStatus = FadeStatus.FADEHOLD;
	protected	float					m_timer = 0.0f;

	void	Awake ()
	{
		m_render = GetComponent<SpriteRenderer>();
	}
	
	// Use this for initialization
	void	Init ()
	{
		m_curColor = m_render.color;
		m_curColor.a = m_minAlpha;
		m_render.color = m_curColor;
		
		if (m_autoFadeIn == true)
		{
			SetState (FadeStatus.FADEIN);
		}
	}

	void	OnEnable ()
	{
		Init ();	
	}
	
	// Update is called once per frame
	void	Update ()
	{
		switch(m_fadeStatus)
		{
		case FadeStatus.FADEIN: 
			FadeIn();
			break;
		
		case FadeStatus.FADEOUT:
			FadeOut();
			break;

		case FadeStatus.FADEHOLD:
			if (m_autoFadeOut)
			{
				Hide ();	
			}
			break;
		}
	}
	
	/// <summary>
	/// Setting the current state again is ignored, so the timer does not restart mid-fade.
	/// </summary>
	void	SetState (FadeStatus status)
	{
		if (status == m_fadeStatus)
		{
			return ;	
		}
		
		m_fadeStatus = status;
		
		m_timer = 0.0f;
	}

	void	FadeIn ()
	{
		if (m_curColor.a < m_maxAlpha)
		{
			m_timer += Time.deltaTime;
			// Linear in time: with min 0, max 0.8 and 0.5 s, alpha after 0.25 s is 0.25 / 0.5 *
			// 0.8 = 0.4. The value is clamped at the maximum, and reaching it switches to hold.
			float alpha = m_timer / m_fadeInTime * (m_maxAlpha - m_minAlpha) + m_minAlpha;
			alpha = (alpha > m_maxAlpha) ? m_maxAlpha : alpha;
			m_curColor.a = alpha;
			m_render.color = m_curColor;
		}
		else
		{
			SetState (FadeStatus.FADEHOLD);
		}
	}
	
	void	FadeOut ()
	{
		if (m_curColor.a > m_minAlpha)
		{
			m_timer += Time.deltaTime;
			// Always starts from m_maxAlpha, not from the current alpha, so fading out mid fade-in
			// jumps up to the maximum first.
			float alpha = m_maxAlpha - (m_timer / m_fadeOutTime) * (m_maxAlpha - m_minAlpha);
			alpha = (alpha < m_minAlpha) ? m_minAlpha : alpha;
			m_curColor.a = alpha;
			m_render.color = m_curColor;
		}			
		else
		if(m_autoDestroy)
		{
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// A positive maxAlpha replaces the fade-in target; zero or less keeps the current one.
	/// </summary>
	public	void	Show (float maxAlpha = 0.0f)
	{
		if ( maxAlpha > 0.0f)
		{
			m_maxAlpha = maxAlpha;	
		}

		SetState (FadeStatus.FADEIN);	
	}

	public	void	Hide ()
	{
		SetState (FadeStatus.FADEOUT);
	}
}
