using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace GalroLio.CommonHelpers.SystemInfo
{
    /// <summary>
    /// A display mode: width X by height Y in pixels. Ordered by width, then height.
    /// </summary>
    [Serializable]
    public class ScreenResolution : IComparable<ScreenResolution>
    {
        public int X;
        public int Y;

        public ScreenResolution()
        {
        }

        public ScreenResolution(int x, int y)
        {
            X = x;
            Y = y;
        }

        public ScreenResolution(Size size) : this(size.Width, size.Height)
        {
        }

        public bool SizeEquals(Size size) => X == size.Width && Y == size.Height;

        public int CompareTo(ScreenResolution other)
        {
            if (other == null) return 1;
            var result = X.CompareTo(other.X);
            return result != 0 ? result : Y.CompareTo(other.Y);
        }

        public override string ToString() => $"{X}x{Y}";
    }

    /// <summary>
    /// One monitor as the OS reports it: its index in the monitors list, the display device's index,
    /// its rectangles in desktop pixels and its DPI scale.
    /// </summary>
    public class MonitorInfo
    {
        public int Index;
        public int DeviceIndex;
        public bool IsPrimary;
        public Rectangle ScreenRect;
        public Rectangle WorkRect;
        public double ScaleFactorX = 1;
        public double ScaleFactorY = 1;
        public IntPtr WinHandle;

        /// <summary>
        /// The work area in device-independent units.
        /// </summary>
        public Rectangle GetWorkRectScaled() => new Rectangle(
            (int)(WorkRect.Left / ScaleFactorX), (int)(WorkRect.Top / ScaleFactorY),
            (int)(WorkRect.Width / ScaleFactorX), (int)(WorkRect.Height / ScaleFactorY));

        /// <summary>
        /// Whether this monitor comes before the other on the desktop: left of it, or at the same left
        /// edge above it.
        /// </summary>
        public bool IsBefore(MonitorInfo other) =>
            ScreenRect.Left < other.ScreenRect.Left || (ScreenRect.Left == other.ScreenRect.Left && ScreenRect.Top < other.ScreenRect.Top);

        public override string ToString() =>
            $"#{Index} device {DeviceIndex}{(IsPrimary ? " primary" : string.Empty)} {ScreenRect.Left},{ScreenRect.Top} {ScreenRect.Width}x{ScreenRect.Height}";
    }

    /// <summary>
    /// The monitors of this session at the time of construction (CommonOsObjects.Monitors), with what
    /// went wrong reading them in Errors.
    /// </summary>
    public class MonitorsInfo
    {
        private readonly List<MonitorInfo> _monitors;

        public string Errors { get; }

        public MonitorsInfo()
        {
            _monitors = CommonOsObjects.Monitors.EnumerateMonitors(out var errors);
            Errors = errors;
        }

        public int Count => _monitors.Count;

        public bool IndexExists(int index) => index >= 0 && index < _monitors.Count;

        /// <summary>
        /// An unknown index throws ArgumentOutOfRangeException.
        /// </summary>
        public MonitorInfo MonitorInfoByIndex(int index) => _monitors[index];

        public MonitorInfo MonitorInfoByDeviceIndex(int deviceIndex) => _monitors.FirstOrDefault(item => item.DeviceIndex == deviceIndex);

        /// <summary>
        /// The primary monitor; the first when none is marked; null without monitors.
        /// </summary>
        public MonitorInfo PrimaryMonitorInfo() => _monitors.FirstOrDefault(item => item.IsPrimary) ?? _monitors.FirstOrDefault();

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var monitor in _monitors)
                text.AppendLine(monitor.ToString());
            if (!string.IsNullOrEmpty(Errors))
                text.AppendLine("errors: " + Errors);
            return text.ToString();
        }
    }
}
