using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The run's coin total on the game-over screen, counted up while the coins fly in.
/// </summary>
public class UIGameOverCoinShow : MonoBehaviour
{
    private Text m_text;

    private Text Label
    {
        get
        {
            if (m_text == null)
                m_text = GetComponent<Text>();
            return m_text;
        }
    }

    public void Init()
    {
        Label.text = "0";
    }

    /// <summary>
    /// Partial coins are rounded up, so any coin already counted shows.
    /// </summary>
    public void ShowScore(float coins)
    {
        Label.text = Utility.SetNumFormat(Mathf.CeilToInt(coins));
    }
}
