/// <summary>
/// Payload sent through PlayerEventMgr. Fields left unset stay 0, which the missions read as "no
/// character" or "no room".
/// </summary>
public class PlayerEventParam
{
    public RoDPlayerEvent pe;
    public int paramN;
    public float paramF;
    public int chaid;
    public int roomid;
}
