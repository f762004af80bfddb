using System;

/// <summary>
/// The device clock as a Unix timestamp in seconds (UTC). MissionManager saves it as an int, which
/// holds until 2038.
/// </summary>
public static class LocalTimeStamp
{
    public static long Now
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }
}
