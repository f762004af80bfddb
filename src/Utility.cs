using System.Globalization;

/// <summary>
/// Text formatting for counters and countdowns.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Groups thousands with commas: 1234567 gives "1,234,567".
    /// </summary>
    public static string SetNumFormat(int num)
    {
        return num.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Seconds as hours, minutes and seconds: 3725 gives "01:02:05". Negative time shows as
    /// "00:00:00".
    /// </summary>
    public static string ConvertTime(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long hours = seconds / 3600;
        long minutes = (seconds % 3600) / 60;
        long secs = seconds % 60;
        return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, secs);
    }
}
