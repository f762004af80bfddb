/// <summary>
/// Player events counted by the RoDMission system. Mission XML names them as text, and the parsers
/// scan by name from PE_COIN up to PE_MCOIN2 (MissionMgr) or PE_END (MissionManager), so every
/// event must stay between PE_COIN and PE_MCOIN2.
/// </summary>
public enum RoDPlayerEvent
{
    PE_INVALID = 0,

    PE_COIN,                    // paramN: 1 copper, 2 silver, 3 gold
    PE_COINSEQUENCE,
    PE_SCORE,
    PE_DIE,
    PE_BEATROOM,
    PE_UNLOCKROOM,
    PE_UNLOCKCHA,
    PE_GACHAROOM,
    PE_REVIVECHARACTER,
    PE_REVIVEGAME,
    PE_COMPLETEMISSION,
    PE_SPEEDUPGAME,
    PE_CHAJUMP,
    PE_CHAFLAP,
    PE_CHAREVERSEGRAVITY,
    PE_TELEPORT,
    PE_ESCAPE,
    PE_FALLINBARREL,
    PE_LAUNCHBYBARREL,
    PE_SWITCHZIPLINELANE,
    PE_PROPELLVEHICLE,
    PE_DEACTIVATELASER,
    PE_DEATHBYJELLY,
    PE_COLLAPSEUMBRELLA,
    PE_EATEELS,
    PE_EATPOO,
    PE_SWIMBETWEENPIRANHA,
    PE_ROBOTDOG,
    PE_PICKUPSANTAGIFTBOX,
    PE_MCOIN2,

    PE_END,
}
