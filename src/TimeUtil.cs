using System;

public class TimeUtil
{
    /// <summary>
    /// Milliseconds since 1970-01-01 UTC.
    /// </summary>
    public static long GetCurrentTimeStamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
