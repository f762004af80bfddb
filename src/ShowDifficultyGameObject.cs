/*
 * Activates only the object that matches the parent room's current difficulty and deactivates the
 * other two. Unassigned slots are skipped, and all three stay hidden for any other difficulty
 * value.
 */
using UnityEngine;

public class ShowDifficultyGameObject : RoomDifficultyDo {
    [SerializeField]
    private GameObject m_easy;
    [SerializeField]
    private GameObject m_medium;
    [SerializeField]
    private GameObject m_hard;

    public override void OnRoomDifficultyDo()
    {
        if (m_easy)
        {
            m_easy.SetActive(m_room.GetDifficulty() == eDifficulty.EASY);
        }
        if (m_medium)
        {
            m_medium.SetActive(m_room.GetDifficulty() == eDifficulty.MEDIUM);
        }
        if (m_hard)
        {
            m_hard.SetActive(m_room.GetDifficulty() == eDifficulty.HARD);
        }
    }
}
