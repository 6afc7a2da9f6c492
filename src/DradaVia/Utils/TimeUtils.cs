/*
 * The time now as Unix epoch time, in milliseconds or seconds.
 */
using System;

namespace DradaVia.Utils
{
    public static class TimeUtils
    {
        public static long GetEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static long GetEpochTimeSeconds()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
