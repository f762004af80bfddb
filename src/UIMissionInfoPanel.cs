using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mission panel of the hub: the active missions with their gold, the time left until a new set
/// is drawn, and a button that skips the wait by watching a video.
/// </summary>
public class UIMissionInfoPanel : MonoBehaviour
{
    // One row per mission slot: the row, its description, its gold and its done mark.
    [SerializeField]
    private GameObject[] m_missionItems;
    [SerializeField]
    private Text[] m_textMissions;
    [SerializeField]
    private Text[] m_textRewards;
    [SerializeField]
    private GameObject[] m_completeMarks;
    [SerializeField]
    private Text m_textCountdown;
    [SerializeField]
    private Text m_textTip;

    void OnEnable()
    {
        if (MissionManager.Instance != null)
        {
            MissionManager.Instance.onCooldown -= OnCooldown;
            MissionManager.Instance.onCooldown += OnCooldown;
            MissionManager.Instance.onCooldonwRefresh -= RefreshView;
            MissionManager.Instance.onCooldonwRefresh += RefreshView;
        }
        RefreshView();
    }

    void OnDisable()
    {
        if (MissionManager.Instance != null)
        {
            MissionManager.Instance.onCooldown -= OnCooldown;
            MissionManager.Instance.onCooldonwRefresh -= RefreshView;
        }
    }

    /// <summary>
    /// Rows beyond the active missions are hidden. With every mission done, the tip says so.
    /// </summary>
    public void RefreshView()
    {
        int rows = m_missionItems != null ? m_missionItems.Length : 0;
        for (int i = 0; i < rows; i++)
        {
            MissionDataCounter counter = MissionManager.GetCounter(i);
            m_missionItems[i].SetActive(counter != null);
            if (counter == null)
                continue;

            if (m_textMissions != null && i < m_textMissions.Length)
                m_textMissions[i].text = counter.MissionDesc;
            if (m_textRewards != null && i < m_textRewards.Length)
                m_textRewards[i].text = Utility.SetNumFormat(counter.RewardGold);
            if (m_completeMarks != null && i < m_completeMarks.Length)
                m_completeMarks[i].SetActive(counter.IsComplete);
        }

        if (m_textTip != null)
        {
            bool allComplete = MissionManager.Instance != null && MissionManager.Instance.IsAllComplete;
            m_textTip.text = allComplete ? TextHelper.Text(TextHelper.KEY_MISSION_ALL_COMPLETE) : string.Empty;
        }
    }

    private void OnCooldown(long seconds)
    {
        if (m_textCountdown != null)
            m_textCountdown.text = Utility.ConvertTime(seconds);
    }

    public void ClickBtnRefreshMission()
    {
        if (MissionManager.Instance != null)
            MissionManager.Instance.ClearCooldown();
    }
}
