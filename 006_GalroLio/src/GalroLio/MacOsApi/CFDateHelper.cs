/*
 * Converts a managed DateTime into a CFDate by counting seconds elapsed since RefDate.
 */
using System;

namespace GalroLio.MacOsApi
{
    public class CFDateHelper
    {
        /// <summary>
        /// UTC reference date is January 1st 2001 00:00:00
        /// </summary>
        private static readonly DateTime RefDate = new DateTime( 2001, 1, 1 );

        public static IntPtr CreateCfDate(DateTime valueUtc)
        {
            // Subtract compares raw ticks without regard to DateTime.Kind, so the caller must
            // supply UTC. For example, one day after RefDate yields 86400 seconds.
            var cfTimestamp = valueUtc.Subtract( RefDate ).TotalSeconds;

            var cfDateRef = CFDate.CFDateCreate( CoreFoundation.CFObject.CFAllocatorDefault, cfTimestamp );
            return cfDateRef;
        }
    }
}
