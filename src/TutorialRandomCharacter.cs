using UnityEngine;

/// <summary>
/// Lesson on the main room once more than two characters are unlocked: the scientist presents the
/// random character button, which the tutorial then flashes until it is used.
/// </summary>
public class TutorialRandomCharacter : MonoBehaviour
{
    private bool m_isRunning;

    public void RunTutorial()
    {
        if (m_isRunning || TutorialManager.IsTeachRandomCharacter)
            return;

        m_isRunning = true;

        MainRoom mainRoom = GetComponent<MainRoom>();
        if (mainRoom != null)
            mainRoom.ScientistPlay(MainRoom.KEY_DOCTOR_ANIM_WAVE, true);

        if (UIEffect.ShowScientistPopup(TextHelper.KEY_TUTORIAL_TEACH_RANDOM_CHARACTER, OnPopupClosed) == null)
            OnPopupClosed();
    }

    private void OnPopupClosed()
    {
        m_isRunning = false;

        MainRoom mainRoom = GetComponent<MainRoom>();
        if (mainRoom != null)
            mainRoom.ScientistPlay(MainRoom.KEY_DOCTOR_ANIM_IDLE, true);

        TutorialManager.SetTutorial(TutorialManager.eEventSequence.TEACH_RANDOM_CHARACTER, true);
    }
}
