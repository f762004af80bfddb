/// <summary>
/// IDs of the CSV missions (column 0 of the mission table); 0 is no mission. Missions whose name
/// holds ONE_RUN are cleared at the end of each run. The room-action missions come first because
/// MissionRoomAction shares their numbers.
/// </summary>
public enum MissionID
{
    // Room actions (MissionEvent.RoomAction)
    MID_USE_BARREL_LESS_THAN = 1,
    MID_BEAT_ART_GALLERY_WITHOUT_COIN = 2,
    MID_PASS_JELLYFISH = 3,
    MID_PASS_GREEN_SPIDER = 4,
    MID_ENCONTER_SEAL = 5,
    MID_ENCONTER_SHARK = 6,
    MID_SUCK_IN_GHOST = 7,
    MID_GET_ALL_COINS_IN_SPIDER_ROOM = 8,
    MID_GET_ALL_COINS_IN_BOXING_RING = 9,
    MID_BEAT_HARDEST_LEVEL_INT_BOXING_RING = 10,
    MID_CLOSE_BRUSH_WITH_FIRE = 11,
    MID_JUMP_WITH_MINE_CART = 12,

    // Beaten rooms (MissionEvent.BeatRoom)
    MID_BEAT_ROOMS = 13,
    MID_BEAT_ROOMS_ONE_RUN = 14,
    MID_BEAT_ROOMS_WITH_CHAR = 15,
    MID_BEAT_SLIME_ROOM_ONE_RUN = 16,
    MID_BEAT_BEEHIEV = 17,
    MID_RUN_WITH_SMALL_SIZE = 18,

    // Score (MissionEvent.GetScore)
    MID_GET_SCORE = 19,
    MID_GET_SCORE_ONE_RUN = 20,
    MID_GET_SCORE_WITH_COMMON_CHAR = 21,
    MID_GET_SCORE_WITH_RARE_CHAR = 22,

    // Coins, rooms, treadmill and runs
    MID_GET_COINS = 23,
    MID_GET_COINS_ONE_RUN = 24,
    MID_GET_COIN_GROUPS = 25,
    MID_GET_COIN_GROUPS_ONE_RUN = 26,
    MID_GET_ROOMS = 27,
    MID_GET_ON_TREADMILL = 28,
    MID_GET_ON_TREADMILL_ONE_RUN = 29,
    MID_RUN = 30,

    // Skills (MissionEvent.TriggerSkill)
    MID_EAT_FIRE = 31,
    MID_EAT_FISH = 32,
    MID_EAT_BEES = 33,
    MID_EAT_FIST = 34,
    MID_REVIEVE_TWICE_ONE_RUN = 35,
    MID_TURN_COINS_TO_SILVER = 36,
    MID_TURN_COINS_TO_GOLD = 37,
    MID_SUCK_COINS = 38,
    MID_GET_SPIT_ONE_RUN = 39,
    MID_PASS_ROOM = 40,
    MID_REWIND = 41,
    MID_MISSION_FLAP = 42,
    MID_STAY_PANIC_ON_BALL = 43,
}
