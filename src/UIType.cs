/// <summary>
/// Back-key priorities passed to GameManager.BackFunction; the highest registered one runs.
/// </summary>
public static class UIType
{
    public const int BACK_TYPE_EIGHT_SHOP = 8;
}
