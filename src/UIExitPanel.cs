/*
 * Button handlers that quit the game or hide this panel.
 */
using UnityEngine;

public class UIExitPanel : MonoBehaviour
{
    public void QuitGame()
    {
        // Notifies the game manager before the application quits.
        Singleton<GameManager>.Instance().Quit();
        Application.Quit();
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
    }
}
