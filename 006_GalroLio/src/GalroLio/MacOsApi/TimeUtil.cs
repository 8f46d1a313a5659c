using System;

namespace GalroLio.MacOsApi
{
    public class TimeUtil
    {
        /// <summary>
        /// This DateTime has Unspecified kind and the field is mutable. Changing it shifts every
        /// conversion.
        /// </summary>
        public static DateTime Epoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Converts timestamp to DateTime
        /// </summary>
        public static DateTime ToDateTime(ulong tv, ulong nsec = 0)
        {
            // convert long tv into datetime
            return Epoch.AddSeconds(tv).AddMicroseconds(nsec); // AddNanoseconds not exists
        }

        /// <summary>
        /// Converts a delay in milliseconds from now to a timestamp since January 1, 1970
        /// </summary>
        public static TimeValues.Timestamp ToTimestamp(int time)
        {
            int sec = time / 1000;
            int ms = time % 1000;

            DateTime dt = DateTime.UtcNow;
            dt = dt.AddSeconds(sec);
            dt = dt.AddMilliseconds(ms);
            var dif = dt.Subtract(Epoch);

            // Precision is truncated to milliseconds. Example: 1234 ms gives Seconds +1 and
            // Nanoseconds 234000000 beyond now.
            ulong ticks = (ulong)dif.TotalMilliseconds;

            return new()
            {
                Seconds = ticks / 1000,
                Nanoseconds = (ticks % 1000) * 1000000
            };
        }
    }
}
