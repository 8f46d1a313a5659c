// Stand-in for the session helper's OS objects (Windows: the named memory map of the screen buffer,
// the magnifier black screen, low-level keyboard and mouse hooks; macOS: shared memory, CGEventTap),
// which this machine lacks. The screen buffer of each monitor is a file beside the helper's channel
// (its unix file name + ".<monitor>"), whose reader deletes it when it has read it; the hooks report
// nothing, since no local input reaches this process, and keep the input lock asked of them.
using System;
using System.IO;
using GalroLio.Common;

namespace GalroLio.Sd
{
    public static class SdOsObjects
    {
        public static ISdWriteController NewSdWriteController(int port, string unixFileName) =>
            new SdWriteController(Path.Combine(RaFolders.SdPath(), OperatingSystem.IsWindows() ? "sd-" + port : unixFileName));

        public static IBlackScreen NewBlackScreen() => OperatingSystem.IsWindows() ? new WinApi.WinBlackScreen() : new MacBlackScreen();

        public static IInternalKeyboardEvents NewInternalKeyboardEvents() => new InternalKeyboardEvents();

        public static IInternalMouseEvents NewInternalMouseEvents() => new InternalMouseEvents();

        private class SdWriteController : ISdWriteController
        {
            private readonly string _baseName;

            public SdWriteController(string baseName)
            {
                _baseName = baseName;
            }

            private string File(int monitorIndex) => _baseName + "." + monitorIndex;

            public void Write(int monitorIndex, byte[] data, int length)
            {
                using var stream = new FileStream(File(monitorIndex) + ".tmp", FileMode.Create);
                stream.Write(data, 0, length);
                stream.Close();
                System.IO.File.Move(File(monitorIndex) + ".tmp", File(monitorIndex), true);
            }

            public void Clear(int monitorIndex) => System.IO.File.Delete(File(monitorIndex));

            public bool ScreenDataWasRead(int monitorIndex) => !System.IO.File.Exists(File(monitorIndex));

            public void Dispose()
            {
                var folder = Path.GetDirectoryName(_baseName);
                if (!Directory.Exists(folder))
                    return;
                foreach (var file in Directory.GetFiles(folder, Path.GetFileName(_baseName) + ".*"))
                    System.IO.File.Delete(file);
            }
        }

        private class InternalKeyboardEvents : IInternalKeyboardEvents
        {
            public event KeyboardEventHandler KeyboardEventHandler;
            public bool DisableLocalInput { get; set; }

            public void Hook(IntPtr hWnd)
            {
            }

            public void Unhook()
            {
            }
        }

        private class InternalMouseEvents : IInternalMouseEvents
        {
            public event MouseEventHandler MouseEventHandler;
            public bool DisableLocalInput { get; set; }

            public void Hook(IntPtr hWnd)
            {
            }

            public void Unhook()
            {
            }
        }
    }
}
