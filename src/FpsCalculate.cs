/*
 * Shows the frame rate and time scale in a text label, but only when cheats are enabled; otherwise
 * the object disables itself in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCalculate : MonoBehaviour
{
    public Text m_showText;

    public float m_updateInterval = 0.5f;

    float m_lastTime;
    int m_frames;
    float m_fps;

    void Start()
    {
        m_lastTime = 0.0f;
        m_frames = 0;
        m_fps = 0f;

        if (GameManager.IsCheatEnable == false)
        {
            gameObject.SetActive(false);
        }
       
    }

    // Update is called once per frame
    void Update()
    {
        // Counts frames and, once more than m_updateInterval real seconds have passed, divides
        // them by the elapsed time, so 30 frames over 0.5 s shows 60. Real time keeps
        // Time.timeScale from skewing the result.
        m_frames++;
        float timeNow = Time.realtimeSinceStartup;
        float delt = timeNow - m_lastTime;

        if (delt > m_updateInterval)
        {
            m_fps = m_frames / delt;
            m_frames = 0;
            m_lastTime = timeNow;

            {
                if (m_showText)
                {
                    m_showText.text = "FPS: " + m_fps.ToString("f0");

                    m_showText.text += "\nTimeScale: " + Time.timeScale.ToString("f2");
                }
            }
        }
    }
}
