/*
 * Floats a text label above a renderer for m_textTime seconds, rising and fading, and then hides
 * it. The public ShowText records the renderer, styles the text and resets the timer. Update moves
 * and fades the text each frame until the timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowScore : MonoBehaviour 
{
	[SerializeField]
    protected Text	m_textShow;
    protected	float	m_textTimer;
    protected	Renderer	m_render;

	public float	m_holdTime			= 3;
	public float	m_textTime			= 1;
	public float	m_textScaleRatio	= 1.1f;

	void Update () 
	{
		TextAnimation();
	}

    private void TextAnimation()
    {
        if (m_textShow && m_textShow.IsActive())
        {
            m_textTimer -= Time.deltaTime;
            if (m_textTimer < 0)
            {
                m_textShow.gameObject.SetActive(false);
                return;
            }
            else
            {
            	Vector3	pos = transform.position;
            	if ( m_render )
            	{
            		pos	= new Vector3(m_render.bounds.center.x, m_render.bounds.max.y);
            		// The text rises up to 2 units over the display time; e.g. halfway through it
            		// is 1 unit above the renderer's top.
            		pos	+= Vector3.up * 2 * (m_textTime - m_textTimer) / m_textTime;
            	}
            	else
            	{
                	pos	+= Vector3.up * 0.2f * (m_textTime - m_textTimer) / m_textTime;
            	}
                m_textShow.transform.position	= pos;
                Color color		= m_textShow.color;
                // Alpha is multiplied each frame rather than set, so the fades compound. The
                // factor is the remaining fraction plus 0.2, capped at 1, so alpha is unchanged
                // during the first 20% of the time.
                float ratio		= m_textTimer / m_textTime + 0.2f;
                ratio = ratio > 1f ? 1f : ratio;
                color.a			*= ratio;
                m_textShow.color	= color;
            }
        }
    }

    private void ShowText(string text, Vector3 kPos, int scaleLevel)
    {
        m_textTimer = m_textTime;
        m_textShow.gameObject.SetActive(true);

        Color m_scoreColor = new Color(0, 233f / 255f, 1);

        m_textShow.color					= m_scoreColor;
		
        float scale							= Mathf.Pow(m_textScaleRatio, scaleLevel);
		// Scale grows by m_textScaleRatio per level, capped at 2; e.g. 1.1 at level 3 gives 1.331.
		scale								= scale > 2 ? 2 : scale;
        m_textShow.transform.localScale		= Vector3.one * scale;
        
        m_textShow.text						= text;
		m_textShow.transform.position		= kPos;
    }

    public void ShowText(string text, Renderer kRenderer, int scaleLevel)
    {
        m_render        = kRenderer;
        // The text starts at the top centre of the renderer's bounds.
        Vector2 kPos    = new Vector2(m_render.bounds.center.x, m_render.bounds.max.y);
        ShowText(text, kPos, scaleLevel);
    }
    
    private void AddBonus()
    {
        
    }
}
