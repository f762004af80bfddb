using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// After a run, lists the completed missions whose gold has not been taken. Claiming pays it into
/// the wallet and goes on to the game-over screen.
/// </summary>
public class UIMissionRewardsScreen : MonoBehaviour
{
    // One row per mission slot: the row, its description and its gold.
    [SerializeField]
    private GameObject[] m_missionItems;
    [SerializeField]
    private Text[] m_textMissions;
    [SerializeField]
    private Text[] m_textRewards;
    [SerializeField]
    private Text m_textTotal;

    private List<MissionDataCounter> m_rewardCounters = new List<MissionDataCounter>();
    private int m_totalGold;

    /// <summary>
    /// The end of every run passes here: the rewards screen opens when a reward waits, otherwise
    /// the game-over screen opens at once.
    /// </summary>
    public static void CheckRewards()
    {
        if (MissionManager.IsRewardEnabled)
        {
            UIMissionRewardsScreen screen = SingletonBehaviour<UIManager>.Instance().LoadUI<UIMissionRewardsScreen>(UIManager.UI_MISSION_REWADS_SCREEN);
            if (screen != null)
            {
                screen.RefreshView();
                return;
            }
        }

        ShowGameOver();
    }

    private static void ShowGameOver()
    {
        SingletonBehaviour<UIManager>.Instance().LoadUI(UIManager.UI_GAMEOVER);
    }

    public void RefreshView()
    {
        m_rewardCounters.Clear();
        m_totalGold = 0;
        for (int i = 0; MissionManager.GetCounter(i) != null; i++)
        {
            MissionDataCounter counter = MissionManager.GetCounter(i);
            if (counter.IsRewardEnabled)
            {
                m_rewardCounters.Add(counter);
                m_totalGold += counter.RewardGold;
            }
        }

        int rows = m_missionItems != null ? m_missionItems.Length : 0;
        for (int i = 0; i < rows; i++)
        {
            bool used = i < m_rewardCounters.Count;
            m_missionItems[i].SetActive(used);
            if (!used)
                continue;

            if (m_textMissions != null && i < m_textMissions.Length)
                m_textMissions[i].text = m_rewardCounters[i].GetMissionDesc(MissionDataCounter.MissionDescTextStyle.DESC_Green);
            if (m_textRewards != null && i < m_textRewards.Length)
                m_textRewards[i].text = Utility.SetNumFormat(m_rewardCounters[i].RewardGold);
        }

        if (m_textTotal != null)
            m_textTotal.text = Utility.SetNumFormat(m_totalGold);
    }

    /// <summary>
    /// Each reward is marked taken before the gold is added and the missions are saved, so it can
    /// be claimed only once.
    /// </summary>
    public void ClickBtnClaim()
    {
        for (int i = 0; i < m_rewardCounters.Count; i++)
            m_rewardCounters[i].IsGetRewards = true;
        m_rewardCounters.Clear();

        if (m_totalGold > 0)
            Helper.AddCoin(m_totalGold);
        m_totalGold = 0;
        MissionManager.Save();

        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
        ShowGameOver();
    }
}
