/// <summary>
/// Hazard tier of a room, chosen by the difficulty curve.
/// </summary>
public enum eDifficulty
{
    EASY,
    MEDIUM,
    HARD,
}
