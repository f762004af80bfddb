using UnityEngine;

/// <summary>
/// Lesson on the main room shown when the player comes back with a resting character: the
/// scientist explains the cooldown, and once the popup is closed the wake-up step begins and his
/// speech bubble points at the wake-up button until the character is awake.
/// </summary>
public class TutorialWakeUpCharacter : MonoBehaviour
{
    public static bool IsRunning = false;

    public void RunTutorial()
    {
        if (IsRunning)
            return;

        IsRunning = true;

        if (TutorialChecker.Instance != null)
            TutorialChecker.Instance.HideButtonOnWakeUpCharacter();

        MainRoom mainRoom = GetComponent<MainRoom>();
        if (mainRoom != null)
            mainRoom.ScientistPlay(MainRoom.KEY_DOCTOR_ANIM_WAVE, true);

        if (UIEffect.ShowScientistPopup(TextHelper.KEY_TUTORIAL_WAKE_UP, OnPopupClosed) == null)
            OnPopupClosed();
    }

    private void OnPopupClosed()
    {
        IsRunning = false;

        MainRoom mainRoom = GetComponent<MainRoom>();
        if (mainRoom != null)
        {
            mainRoom.ScientistPlay(MainRoom.KEY_DOCTOR_ANIM_POINT, true);
            mainRoom.ShowSpeechBubble(TextHelper.KEY_TUTORIAL_BUBBLE_WAKE_UP);
        }

        TutorialManager.SetTutorial(TutorialManager.eEventSequence.TEACH_WAKEUP_CHARACTER, true);
    }
}
