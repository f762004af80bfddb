/// <summary>
/// Pairs a MissionRoomAction with a count; the one-argument constructor leaves countNum at zero.
/// </summary>
public class MissionRoomActionData
{
    public MissionRoomAction roomAction;
    public int countNum;

    public MissionRoomActionData(MissionRoomAction action)
    {
        roomAction = action;
    }
    public MissionRoomActionData(MissionRoomAction action, int num)
    {
        roomAction = action;
        countNum = num;
    }
}
