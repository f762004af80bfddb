/*
 * Fills an Image by value divided by maxValue, recomputed whenever either property changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

    float m_value = 0;
    float m_max = 1;
    [SerializeField]
    Image m_fillRect;
    
    public float maxValue
    {
        get {
            return m_max;
        }

        set {
            // Non-positive maxima become 1, so UpdateProgress never divides by zero; for example,
            // setting -5 stores 1.
            if (m_max == value)
            {
                return;
            }
            // - to protect
            if(value <= 0)
            {
                m_max = 1;
            }
            else
            {
                m_max = value;
            }
            UpdateProgress();
        }

    }

    public float value
    {
        get
        {
            return m_value;
        }
        set
        {
            if (m_value != value)
            {
                // The value is clamped to 0..m_max: with a max of 200, setting 250 stores 200
                // (fill 1), and 50 gives a fill of 0.25. Changing maxValue later does not re-clamp
                // the stored value.
                m_value = Mathf.Clamp(value, 0, m_max);
                UpdateProgress();
            }
        }
    }

    void UpdateProgress()
    {
        if (m_fillRect)
        {
            m_fillRect.fillAmount = m_value / m_max;
        }
    }
}
