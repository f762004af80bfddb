/// <summary>
/// Coin kinds as numbered by the game-over coin animation: 1 gold, 2 silver, 3 copper.
/// </summary>
public class Coins
{
    public enum eCoinType
    {
        GOLD = 1,
        SILVER = 2,
        COPPER = 3,
    }
}
