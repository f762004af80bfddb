/// <summary>
/// Game flow events that GameEventMgr forwards to the RoDMission system.
/// </summary>
public enum GameEvent
{
    GE_ENTERROOM,
    GE_EXITROOM,
    GE_EXITACTIONZONE,
    GE_RESTART,
}
