using UnityEngine;

/// <summary>
/// Title screen shown at launch while the hub loads ("tap anywhere"). The loading overlay is held
/// back until the player has tapped it away.
/// </summary>
public class UIIntroScreen : MonoBehaviour
{
    public static bool IsOver = false;

    void OnEnable()
    {
        IsOver = false;
    }

    /// <summary>
    /// Wired to the full-screen button. During the first-run tutorial this screen is where the
    /// scientist introduces himself, so the tap also records that step.
    /// </summary>
    public void ClickBtnStart()
    {
        if (IsOver)
            return;

        IsOver = true;

        TutorialManager tutorial = SingletonBehaviour<TutorialManager>.Instance();
        if (tutorial != null && tutorial.IsActive() && !TutorialManager.IsIntroduceScientist)
            TutorialManager.SetTutorial(TutorialManager.eEventSequence.INTRODUCE_SCIENTIST, true);

        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, true);
    }
}
