using System;
using CoreFoundation;
using App.Interop;

namespace App.SystemEvents {
    public class CfDates {
        /// <summary>
        /// This is CoreFoundation's epoch, so 2001-01-01 00:01:00 gives 60 seconds.
        /// </summary>
        private static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1);

        public static IntPtr ToCfDate(DateTime d) {
            var utc = d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : d;
            var seconds = utc.Subtract(ReferenceDate).TotalSeconds;
            return CoreFoundationApi.DateCreate(CfObject.DefaultAllocator, seconds);
        }
    }
}
