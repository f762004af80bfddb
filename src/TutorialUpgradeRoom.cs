using UnityEngine;

/// <summary>
/// Marks the first room upgrade won on game over: when the upgrade popup this sits on opens, its
/// target flashes and the upgrade-room step is recorded. The game-over banner clears
/// CannotRunning only when the result is an upgrade (not a new room or max level).
/// </summary>
public class TutorialUpgradeRoom : MonoBehaviour
{
    public static bool CannotRunning = true;

    [SerializeField]
    private GameObject m_target;

    void OnEnable()
    {
        TutorialManager tutorial = SingletonBehaviour<TutorialManager>.Instance();
        if (CannotRunning || tutorial == null || tutorial.IsTutorialFinished(TutorialManager.eEventSequence.UPGRADE_ROOM))
            return;

        CannotRunning = true;
        UIEffect.SetButtonFlash(m_target);
        TutorialManager.SetTutorial(TutorialManager.eEventSequence.UPGRADE_ROOM, true);
    }
}
