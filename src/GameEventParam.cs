/// <summary>
/// Payload of a GameEvent; _nParam carries the room ID for room events.
/// </summary>
public class GameEventParam
{
    public int _nParam;
}
