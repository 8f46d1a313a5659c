using System;
using System.Diagnostics;

namespace GalroLio.CommonHelpers
{
    public static partial class CommonOsObjects
    {
        public static readonly WebObjects Web = new WebObjects();

        public class WebObjects
        {
            /// <summary>
            /// Opens the page in the user's browser (the shell's handler of the URL). A failure is
            /// logged, or thrown with throwOnError.
            /// </summary>
            public void GoToUrl(string url, bool throwOnError = false)
            {
                try
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
                }
                catch (Exception e) when (!throwOnError)
                {
                    Log.AppLog.Instance.Error("RA_OS", $"GoToUrl({url})", e);
                }
            }
        }
    }
}
