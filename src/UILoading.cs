using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading overlay shown while rooms load; the loader reports how many of its assets are done.
/// </summary>
public class UILoading : MonoBehaviour
{
    [SerializeField]
    private Text m_textProgress;

    [SerializeField]
    private Image m_progressBar;

    public void SetProgress(string message)
    {
        if (m_textProgress != null)
            m_textProgress.text = message;
    }

    /// <summary>
    /// Shows the message followed by the whole percentage done, e.g. 3 of 4 gives "75%".
    /// </summary>
    public void SetProgress(string message, int current, int total)
    {
        float ratio = total > 0 ? Mathf.Clamp01((float)current / total) : 0f;
        string percent = Mathf.FloorToInt(ratio * 100f) + "%";
        SetProgress(string.IsNullOrEmpty(message) ? percent : message + " " + percent);

        if (m_progressBar != null)
            m_progressBar.fillAmount = ratio;
    }

    public void ClearProgress()
    {
        SetProgress(string.Empty);

        if (m_progressBar != null)
            m_progressBar.fillAmount = 0f;
    }
}
