/// <summary>
/// Result of the last character gacha spin, read by the hub carousel to play its effect.
/// </summary>
public enum GachaResultType
{
    None = 0,
    NONE = None,
    Unlock,
    Upgrade,
    LevelMax,
}
