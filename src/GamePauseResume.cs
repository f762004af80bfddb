/*
 * Toggles the game through the GameController singleton: a PAUSE state is resumed, and every other
 * state, not only running, is paused.
 */
using UnityEngine;

public class GamePauseResume : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text m_text;

    private static readonly string TEXT_PAUSE = "Pause";

    private static readonly string TEXT_RESUME = "Resume";

    public void SetGamePauseOrResumeState()
    {
        if (SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.PAUSE)
        {
            SingletonBehaviour<GameController>.Instance().GameResume();
        }
        else
        {
            SingletonBehaviour<GameController>.Instance().GamePause();
        }
    }
}
