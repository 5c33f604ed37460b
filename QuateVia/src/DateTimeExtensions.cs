/*
 * Converts a DateTime to whole seconds since the Unix epoch.
 */
using System;

public static class DateTimeExtensions
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Whole seconds since 1970-01-01 UTC.
    /// </summary>
    public static long UnixTimeStampSeconds(this DateTime dateTime)
    {
        // The cast drops the fraction toward zero, so 90.9 s gives 90.
        return (long)(dateTime.ToUniversalTime() - epoch).TotalSeconds;
    }
}
