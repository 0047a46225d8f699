using System;

public static class DateTimeExtensions
{
    /// <summary>
    /// Seconds since 1970-01-01 (pass a UTC time), as GlobalFunctions.ToUnixTime.
    /// </summary>
    public static long ToUnixTime(this DateTime date)
    {
        return GlobalFunctions.ToUnixTime(date);
    }
}
