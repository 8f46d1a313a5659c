// Stand-in for the app's Win32 window list (EnumWindows with each window's snapshot by
// PrintWindow), which is not in the sources: the processes' main windows as .NET lists them, with
// no snapshot.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using GalroLio.Server;
using Newtonsoft.Json;

namespace GalroLio.CommonHelpers.WinApi
{
    /// <summary>
    /// A top window of this desktop that a session can be limited to.
    /// </summary>
    [Serializable]
    public class WindowInfo : WindowInfoBase
    {
        [JsonIgnore]
        public IntPtr HWnd => new IntPtr(Handle);

        [JsonIgnore]
        public Bitmap Bitmap { get; set; }

        public static List<WindowInfo> GetApplicationWindows()
        {
            var windows = new List<WindowInfo>();
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    if (process.MainWindowHandle != IntPtr.Zero && !string.IsNullOrEmpty(process.MainWindowTitle))
                        windows.Add(new WindowInfo { Handle = process.MainWindowHandle.ToInt64(), Title = process.MainWindowTitle });
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    process.Dispose();
                }
            }
            return windows;
        }
    }
}
