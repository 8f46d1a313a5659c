// Stand-in for the display API that the session helper and the UI call through CommonOsObjects
// (Windows: EnumDisplayMonitors/EnumDisplaySettings/ChangeDisplaySettingsEx/SetupAPI/SetDisplayConfig;
// macOS: CoreGraphics displays), which this machine lacks. It reads the connected outputs from the
// kernel's DRM connectors (/sys/class/drm), side by side in connector order, the first one primary;
// a machine without them has no monitors. Resolutions can't be changed here, and there are no
// display-change notifications.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GalroLio.CommonHelpers.SystemInfo;

namespace GalroLio.CommonHelpers
{
    public static partial class CommonOsObjects
    {
        public static readonly MonitorsObjects Monitors = new MonitorsObjects();
        public static readonly VddControlObjects VddControl = new VddControlObjects();

        public class MonitorsObjects
        {
            private const string DrmPath = "/sys/class/drm";
            private event EventHandler DisplaySettingsChanged;

            public void SubscribeToDisplaySettingsChanged(EventHandler handler) => DisplaySettingsChanged += handler;

            public void UnsubscribeFromDisplaySettingsChanged(EventHandler handler) => DisplaySettingsChanged -= handler;

            private static List<string> ConnectedOutputs()
            {
                if (!Directory.Exists(DrmPath))
                    return new List<string>();
                return Directory.GetDirectories(DrmPath, "card*-*").OrderBy(path => path, StringComparer.Ordinal)
                    .Where(path => File.Exists(Path.Combine(path, "status")) && File.ReadAllText(Path.Combine(path, "status")).Trim() == "connected")
                    .ToList();
            }

            private static List<ScreenResolution> Modes(string output) =>
                File.Exists(Path.Combine(output, "modes"))
                    ? File.ReadAllLines(Path.Combine(output, "modes")).Select(ParseMode).Where(mode => mode != null).ToList()
                    : new List<ScreenResolution>();

            private static ScreenResolution ParseMode(string line)
            {
                var parts = line.Trim().TrimEnd('i').Split('x');
                return parts.Length == 2 && int.TryParse(parts[0], out var x) && int.TryParse(parts[1], out var y) ? new ScreenResolution(x, y) : null;
            }

            /// <summary>
            /// The connected outputs at their preferred (first) mode.
            /// </summary>
            public List<MonitorInfo> EnumerateMonitors(out string errors)
            {
                errors = null;
                var result = new List<MonitorInfo>();
                try
                {
                    var left = 0;
                    var outputs = ConnectedOutputs();
                    for (var i = 0; i < outputs.Count; i++)
                    {
                        var mode = Modes(outputs[i]).FirstOrDefault();
                        if (mode == null)
                            continue;
                        var rect = new Rectangle(left, 0, mode.X, mode.Y);
                        result.Add(new MonitorInfo { Index = result.Count, DeviceIndex = i, IsPrimary = result.Count == 0, ScreenRect = rect, WorkRect = rect });
                        left += mode.X;
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    errors = e.Message;
                }
                return result;
            }

            public List<ScreenResolution> EnumerateResolutions(MonitorInfo monitorInfo)
            {
                var outputs = ConnectedOutputs();
                return monitorInfo.DeviceIndex < outputs.Count ? Modes(outputs[monitorInfo.DeviceIndex]).Distinct(new ResolutionComparer()).ToList() : new List<ScreenResolution>();
            }

            /// <summary>
            /// The monitor's current size; null for no monitor.
            /// </summary>
            public ScreenResolution GetResolution(MonitorInfo monitorInfo) => monitorInfo == null ? null : new ScreenResolution(monitorInfo.ScreenRect.Size);

            public bool StartConfigChanges() => true;

            /// <summary>
            /// Display modes can't be set from here: nothing changes.
            /// </summary>
            public bool SetResolution(MonitorInfo monitorInfo, ScreenResolution resolution)
            {
                Log.AppLog.Instance.Notice("RA_OS", $"SetResolution({monitorInfo?.Index}, {resolution}): not available here");
                return false;
            }

            public void CompleteConfigChanges(bool apply)
            {
                if (apply)
                    DisplaySettingsChanged?.Invoke(null, EventArgs.Empty);
            }

            public bool ActivateDevicesById(string deviceId, out bool changed)
            {
                changed = false;
                return false;
            }

            public bool DeviceIsActive(string deviceId) => false;

            public bool SetDisplayTopologyExtended() => false;

            private class ResolutionComparer : IEqualityComparer<ScreenResolution>
            {
                public bool Equals(ScreenResolution a, ScreenResolution b) => a.CompareTo(b) == 0;
                public int GetHashCode(ScreenResolution r) => HashCode.Combine(r.X, r.Y);
            }
        }

        /// <summary>
        /// The virtual display driver (a Windows device driver) isn't on this machine: it is never
        /// loaded, and loading, installing or adding displays fails.
        /// </summary>
        public class VddControlObjects
        {
            public bool IsDriverLoaded => false;

            public bool LoadDriver() => false;

            public bool UnloadDriver(out bool needWait)
            {
                needWait = false;
                return false;
            }

            public bool ConditionalDriverInstallation(bool installDriverEnabled) => false;

            public bool AddDisplay(List<Size> sizes) => false;

            public void Terminate(out bool removalStarted)
            {
                removalStarted = false;
            }
        }
    }
}
