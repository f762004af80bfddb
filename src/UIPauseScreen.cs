/// <summary>
/// The pause screen (prefab "Missions/UIPauseScreen"): the mission pause list with its abort and
/// close buttons, opened by UIMissions.ShowPauseScreen and when the app goes to the background.
/// </summary>
public class UIPauseScreen : MissionPauseScreen
{
    /// <summary>
    /// Why the game is paused; the pause button and the app going to the background both use
    /// Normal.
    /// </summary>
    public enum PauseType
    {
        Normal,
    }

    /// <summary>
    /// Shows the screen again if it was hidden and redraws the mission list.
    /// </summary>
    public void RefreshView(PauseType type)
    {
        gameObject.SetActive(true);
        _refresh();
    }
}
