/*
 * Scores chains of skill hits: OnCombo raises the combo count, restarts the hold timer and awards
 * m_singleBonus times the count, showing it as floating text above the renderer. Update counts the
 * timer down and resets the chain when it runs out, then moves the text upward while fading it.
 * Start must find the shared UIInfo text first.
 */
using UnityEngine;

public class SkillCombo : SkillBase {

    public int m_singleBonus = 10;
    public float m_holdTime = 3;
    public float m_textTime = 1;

    public float m_textScaleRatio = 1.1f;

    protected int m_comboTimes = 0;
    protected float m_holdTimer = 0;
    protected Renderer m_render;
    protected int m_scores;
    protected GameController kGameController;
    protected UnityEngine.UI.Text m_textShow;
    protected float m_textTimer;

    // 技能发动延时,暂时搁置
    protected float m_skillActivateDelay = 1;

    protected virtual void Start()
    {
        m_render = GetComponent<Renderer>();

        // Text info
        UIManager kUIManager = Helper.GetUIManager();
        if (kUIManager != null)
        {
            GameObject go = kUIManager.FindUI("UIInfo");
            if (go != null)
            {
                UIInfo info = go.GetComponent<UIInfo>();
                if (info != null)
                {
                    m_textShow = info.m_textInfo;
                    m_textShow.gameObject.SetActive(false);
                    m_textShow.text = string.Empty;
                }
            }
        }
    }

    protected virtual void Update()
    {
        // 连消时间
        m_holdTimer -= Time.deltaTime;

        if (m_holdTimer < 0)
        {
            // Each hit has m_holdTime seconds to follow the previous one; with the defaults, a
            // third hit within 3 seconds awards 30 points.
            m_comboTimes = 0;
        }

        TextAnimation();
    }

    private void TextAnimation()
    {
        if (m_textShow)
        {
            if (m_textShow.IsActive())
            {
                m_textTimer -= Time.deltaTime;

                if (m_textTimer < 0)
                {
                    m_textShow.gameObject.SetActive(false);
                }
                else
                {
                    Vector2 pos = new Vector2(m_render.bounds.center.x, m_render.bounds.max.y);
                    // The text rises 2 units over m_textTime seconds, in proportion to the time
                    // elapsed.
                    pos += Vector2.up * 2 * (m_textTime - m_textTimer) / m_textTime;
                    m_textShow.transform.position = pos;
                    Color color = m_textShow.color;
                    float delta = m_textTimer / m_textTime + 0.2f;
                    delta = delta > 1 ? 1 : delta;
                    // Alpha is multiplied again every frame, so the fade compounds; delta stays 1
                    // until the remaining time drops below 80 percent.
                    color.a = color.a * delta;
                    m_textShow.color = color;
                }
            }
        }
    }

    private void InitText()
    {
        m_textTimer = m_textTime;

        m_textShow.gameObject.SetActive(true);
        Color color = new Color(0, 233 / 255.0f, 1);
        m_textShow.color = color;

        // Text grows with the chain: 1.1 to the third power gives about 1.33 at three hits, and
        // from eight hits on the scale is capped at 2.
        float scale = Mathf.Pow(m_textScaleRatio, m_comboTimes);
        scale = scale > 2 ? 2 : scale;
        m_textShow.transform.localScale = Vector3.one * scale;

        m_textShow.text = "+" + m_scores;
        Vector2 pos = new Vector2(m_render.bounds.center.x, m_render.bounds.max.y);
        m_textShow.transform.position = pos;
    }

    private void AddBonus()
    {
        m_scores = m_singleBonus * m_comboTimes;
        Helper.GetGameController().AddScores(m_scores);
        
        InitText();
    }

    protected void OnCombo()
    {
        m_comboTimes++;
        m_holdTimer = m_holdTime;
        AddBonus();

        MissionManager.OnEvent(MissionEvent.TriggerSkill, 1);
    }
}
