using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The resting part of the hub's character info panel: the time left until the shown character
/// wakes, and the wake-up button (free while free wake-ups remain, otherwise by video ad). The
/// panel (CharInfo) handles the button's click.
/// </summary>
public class CharCooldownInfo : MonoBehaviour
{

    public Button m_Button;
    [SerializeField] private Text m_timeText;
    [SerializeField] private Text m_freeCountText;
    [SerializeField] private GameObject m_freeMark;     // shown while free wake-ups remain
    [SerializeField] private GameObject m_videoMark;    // shown otherwise

    private CharacterManager.CharacterInfo m_info;
    private GameObject m_spotLight;

    public void SetInfo(CharacterManager.CharacterInfo info)
    {
        m_info = info;
        Refresh();
    }

    void Update()
    {
        if (m_info != null && m_timeText != null)
        {
            m_timeText.text = Utility.ConvertTime((long)m_info.GetColdDownRemainingTime());
        }
    }

    public void Refresh()
    {
        int remain = Global.FreeWakeupRemain;
        if (m_freeCountText != null)
            m_freeCountText.text = remain.ToString();
        if (m_freeMark != null)
            m_freeMark.SetActive(remain > 0);
        if (m_videoMark != null)
            m_videoMark.SetActive(remain <= 0);
        Update();
    }

    /// <summary>
    /// Spotlights the wake-up button (tutorial).
    /// </summary>
    public void ShowSpotLightAtPos()
    {
        CharInfo.ShowSpotLight(ref m_spotLight, transform, m_Button.transform);
    }

    public void HideSpotLight()
    {
        if (m_spotLight != null)
        {
            m_spotLight.SetActive(false);
        }
    }
}
