using UnityEngine;

/// <summary>
/// Opens the mission screens. One screen is present at a time: showing another, or a game state
/// change, destroys the present one. The completion banner is separate and stays up.
/// </summary>
public static class UIMissions
{
    public const string UI_START_SCREEN = "Missions/MissionStartScreen";
    public const string UI_PAUSE_SCREEN = "Missions/UIPauseScreen";
    public const string UI_END_SCREEN = "Missions/MissionEndScreen";
    public const string UI_COMPLETE_SCREEN = "Missions/MissionCompleteScreen";
    public const string UI_COMPLETE_TOP_BAR = "Missions/MissionCompleteTopBar";

    private static GameObject s_presentScreen;

    /// <summary>
    /// A completed mission still waiting is shown first: its button pays it, and the end screen it
    /// leads to stages the replacements and comes back here.
    /// </summary>
    public static void ShowStartScreen()
    {
        MissionManager mm = MissionManager.Instance;
        Show(mm != null && mm.PeekCompeleteMission() != null ? UI_COMPLETE_SCREEN : UI_START_SCREEN);
    }

    public static void ShowPauseScreen()
    {
        GameObject go = Show(UI_PAUSE_SCREEN);
        if (go != null)
        {
            UIPauseScreen pause = go.GetComponent<UIPauseScreen>();
            if (pause != null)
                pause.RefreshView(UIPauseScreen.PauseType.Normal);
        }
    }

    public static void ShowEndScreen()
    {
        Show(UI_END_SCREEN);
    }

    /// <summary>
    /// Completed missions are shown one by one; with none waiting the chain goes on to the end
    /// screen, since the complete screen's button needs a queued mission.
    /// </summary>
    public static void ShowCompeleteMissionScreen()
    {
        MissionManager mm = MissionManager.Instance;
        if (mm != null && mm.PeekCompeleteMission() != null)
            Show(UI_COMPLETE_SCREEN);
        else
            ShowEndScreen();
    }

    public static void ShowGameoverScreen()
    {
        DestoryPresentScreen();
        SingletonBehaviour<UIManager>.Instance().LoadUI(UIManager.UI_GAMEOVER);
    }

    public static void ShowCompleteMissionTip(RoDMission mission)
    {
        MissionCompleteTopBar bar = SingletonBehaviour<UIManager>.Instance().LoadUI<MissionCompleteTopBar>(UI_COMPLETE_TOP_BAR);
        if (bar != null)
            bar.EnqueueCompleteMission(mission);
    }

    /// <summary>
    /// The whole holder is destroyed and detached, so a screen loaded again in the same frame is a
    /// new one.
    /// </summary>
    public static void DestoryPresentScreen()
    {
        if (s_presentScreen != null)
            SingletonBehaviour<UIManager>.Instance().DestroyUI(s_presentScreen, true);
        s_presentScreen = null;
    }

    private static GameObject Show(string path)
    {
        DestoryPresentScreen();
        s_presentScreen = SingletonBehaviour<UIManager>.Instance().LoadUI(path);
        return s_presentScreen;
    }
}
