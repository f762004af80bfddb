using UnityEngine;

/// <summary>
/// Sits on one of a room's marker colliders (room in, action zone in, action zone end, room out)
/// and tells the room when the controlled character crosses it, once until the room is reset.
/// </summary>
public class RoomTrigger : Trigger
{
    public enum eMarker
    {
        RoomIn,
        ActionZoneIn,
        ActionZoneEnd,
        RoomOut,
    }

    [SerializeField] private eMarker m_marker = eMarker.RoomIn;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_isTriggered || !other.CompareTag("Player"))
        {
            return;
        }
        CharacterBase character = other.GetComponentInParent<CharacterBase>();
        Room room = GetComponentInParent<Room>();
        if (room == null || character == null || character != SingletonBehaviour<GameController>.Instance().GetCharacter())
        {
            return;
        }
        m_isTriggered = true;
        switch (m_marker)
        {
            case eMarker.RoomIn: room.OnEnterRoom(); break;
            case eMarker.ActionZoneIn: room.OnEnterActionZone(); break;
            case eMarker.ActionZoneEnd: room.OnExitActionZone(); break;
            default: room.OnExitRoom(); break;
        }
    }
}
