/*
 * Reports the current UTC time as whole units elapsed since the Unix epoch, at millisecond, second
 * or tick resolution.
 */
using System;

namespace JALNEDOR.Unity
{
    /// <summary>
    /// Helps time manipulation.
    /// </summary>

    public static class TimeHelper
    {
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static long ClientNow()
        {
            // Convert.ToInt64 rounds the double to the nearest integer, so 1.6 ms gives 2, not 1.
            return Convert.ToInt64((DateTime.UtcNow - epoch).TotalMilliseconds);
        }

        public static long ClientNowSeconds()
        {
            return Convert.ToInt64((DateTime.UtcNow - epoch).TotalSeconds);
        }

        public static long ClientNowTicks()
        {
            return Convert.ToInt64((DateTime.UtcNow - epoch).Ticks);
        }

        /// <summary>
        /// Same value as ClientNow, in milliseconds.
        /// </summary>
        public static long Now()
        {
            return ClientNow();
        }
    }
}
