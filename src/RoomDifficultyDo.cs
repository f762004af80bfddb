/*
 * Runs the subclass's OnRoomDifficultyDo once at Start, only when a parent RoomBase exists, and
 * gives it m_room.
 */
using UnityEngine;

public abstract class RoomDifficultyDo : MonoBehaviour
{
    protected RoomBase m_room = null;

    private void Start()
    {
        m_room = GetComponentInParent<RoomBase>();
        if(m_room)
        {
            OnRoomDifficultyDo();
        }
    }

    public abstract void OnRoomDifficultyDo();
}
