/// <summary>
/// Room actions reported with MissionEvent.RoomAction. MissionDataCounter casts a mission's ID to
/// this enum, so each value equals the MissionID of the mission it counts.
/// </summary>
public enum MissionRoomAction
{
    None = 0,
    UseBarrel = (int)MissionID.MID_USE_BARREL_LESS_THAN,
    GetNoCoin = (int)MissionID.MID_BEAT_ART_GALLERY_WITHOUT_COIN,
    PassJellyfish = (int)MissionID.MID_PASS_JELLYFISH,
    PassGreenSpider = (int)MissionID.MID_PASS_GREEN_SPIDER,
    EncounterSeal = (int)MissionID.MID_ENCONTER_SEAL,
    EncounterShark = (int)MissionID.MID_ENCONTER_SHARK,
    SuckInGhost = (int)MissionID.MID_SUCK_IN_GHOST,
    GetAllCoinsInSpiderRoom = (int)MissionID.MID_GET_ALL_COINS_IN_SPIDER_ROOM,
    GetAllCoinsInBoxingRIng = (int)MissionID.MID_GET_ALL_COINS_IN_BOXING_RING,
    BeatBoxingRingWithHardestLevel = (int)MissionID.MID_BEAT_HARDEST_LEVEL_INT_BOXING_RING,
}
