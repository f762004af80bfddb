/// <summary>
/// Events fed to MissionManager.OnEvent for the CSV mission counters. The data argument is an
/// int count, except RunStart (character ID), EnterRoom (the Room) and RoomAction
/// (MissionRoomActionData).
/// </summary>
public enum MissionEvent
{
    RunStart,
    RunEnd,
    EnterRoom,
    ExitRoom,
    BeatRoom,
    GetRoom,
    GetScore,
    GetCoin,
    GetCoinGroup,
    GetAllCoins,
    PassTreadmill,
    TriggerSkill,
    RoomAction,
}
