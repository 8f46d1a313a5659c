using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GalroLio.Common.WebRtc;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// How the monitors are shown: the chosen monitors in one window, or each in its own window.
    /// </summary>
    public enum MultiMonitorMode : byte
    {
        AllMonitorsOnSingleWindow,
        AllMonitorsOnMultipleWindows
    }

    /// <summary>
    /// The view settings that a viewer chooses: quality, size and frame rate of the picture.
    /// </summary>
    [Serializable]
    public class ScreenViewConfigBase
    {
        public BitmapQualityMode BitmapQualityMode = BitmapQualityMode.Lossless;
        public BitmapSizeMode BitmapSizeMode = BitmapSizeMode.Size100;
        public FrameRateMode FrameRateMode = FrameRateMode.Fps15;
        public bool AutoAdjustBitmapSize;

        /// <summary>
        /// Copies the frame rate into target, and the quality and the size when asked.
        /// </summary>
        public void Copy(ScreenViewConfigBase target, bool withQuality, bool withSize)
        {
            if (withQuality) target.BitmapQualityMode = BitmapQualityMode;
            if (withSize) target.BitmapSizeMode = BitmapSizeMode;
            target.FrameRateMode = FrameRateMode;
        }

        /// <summary>
        /// Same size and frame rate, and the same quality when withQuality.
        /// </summary>
        public bool Equals(ScreenViewConfigBase other, bool withQuality) =>
            other != null && BitmapSizeMode == other.BitmapSizeMode && FrameRateMode == other.FrameRateMode &&
            (!withQuality || BitmapQualityMode == other.BitmapQualityMode);
    }

    /// <summary>
    /// One shared monitor: its index and device, where it is, its size in the session and the sizes
    /// it can take.
    /// </summary>
    [Serializable]
    public class ActiveMonitorConfig
    {
        public int Index;
        public int DeviceIndex;
        public bool IsPrimary;
        public Size Size;
        public Rectangle ScreenRect;
        public List<ScreenResolution> Resolutions = new List<ScreenResolution>();

        /// <summary>
        /// Copies the size into target; with all also what the monitor is (index, device, place,
        /// resolutions).
        /// </summary>
        public void Copy(ActiveMonitorConfig target, bool all)
        {
            target.Size = Size;
            if (!all) return;
            target.Index = Index;
            target.DeviceIndex = DeviceIndex;
            target.IsPrimary = IsPrimary;
            target.ScreenRect = ScreenRect;
            target.Resolutions = Resolutions == null ? null : new List<ScreenResolution>(Resolutions);
        }

        public static ActiveMonitorConfig FromMonitorInfo(MonitorInfo monitorInfo) => new ActiveMonitorConfig
        {
            Index = monitorInfo.Index,
            DeviceIndex = monitorInfo.DeviceIndex,
            IsPrimary = monitorInfo.IsPrimary,
            Size = monitorInfo.ScreenRect.Size,
            ScreenRect = monitorInfo.ScreenRect
        };
    }

    /// <summary>
    /// Virtual displays (VDD): whether the viewer wants its own monitors added to the remote side, and
    /// those monitors.
    /// </summary>
    [Serializable]
    public class VddConfig
    {
        public bool Enabled;

        /// <summary>
        /// Set by the remote side when it turned virtual displays on by itself, after the session start.
        /// </summary>
        public bool EnabledWithDelay;

        public List<ActiveMonitorConfig> ClientMonitors;

        public void Copy(VddConfig target)
        {
            target.Enabled = Enabled;
            target.EnabledWithDelay = EnabledWithDelay;
            target.ClientMonitors = ClientMonitors?.Select(item =>
            {
                var copy = new ActiveMonitorConfig();
                item.Copy(copy, true);
                return copy;
            }).ToList();
        }

        /// <summary>
        /// This machine's monitors become the client monitors: each with its current size, and with
        /// withResolutions also every size it can take.
        /// </summary>
        public void FillClientMonitors(bool withResolutions)
        {
            var monitorsInfo = new MonitorsInfo();
            ClientMonitors = new List<ActiveMonitorConfig>();
            for (var i = 0; i < monitorsInfo.Count; i++)
            {
                var monitorInfo = monitorsInfo.MonitorInfoByIndex(i);
                var config = ActiveMonitorConfig.FromMonitorInfo(monitorInfo);
                if (withResolutions)
                    config.Resolutions = CommonOsObjects.Monitors.EnumerateResolutions(monitorInfo);
                if (config.Resolutions.Count == 0)
                    config.Resolutions.Add(new ScreenResolution(config.Size));
                ClientMonitors.Add(config);
            }
        }
    }

    /// <summary>
    /// What the remote side does with its own screen and input during the session.
    /// </summary>
    [Serializable]
    public class InputControlConfig
    {
        public bool BlackScreen;
        public bool LockInput;
    }

    /// <summary>
    /// The monitors a session shows and how: which are active and in which windows, their sizes, the
    /// picture settings, the desktop effects to turn off, virtual displays and input control. Travels
    /// as JSON (ToString/FromString).
    /// </summary>
    public partial class ScreenConfig
    {
        public int MonitorsCount;
        public int PrimaryMonitorIndex;
        public MultiMonitorMode MultiMonitorMode;
        public List<ActiveMonitorConfig> ActiveMonitors = new List<ActiveMonitorConfig>();

        /// <summary>
        /// The monitors' resolutions before the session changed them, one per monitor index.
        /// </summary>
        public List<ScreenResolution> DefaultMonitorResolutions;

        /// <summary>
        /// Monitor sizes that the viewer saved for this computer.
        /// </summary>
        public List<ActiveMonitorConfig> SavedMonitors;

        public bool DisableAero;
        public bool DisableDesktopWallpaper;
        public bool DrawCursor = true;
        public VddConfig Vdd = new VddConfig();
        public InputControlConfig InputControl = new InputControlConfig();

        public ScreenConfig() : this(false)
        {
        }

        /// <summary>
        /// With unsetMonitors the primary index is -1, so that the first config applied sets it.
        /// </summary>
        public ScreenConfig(bool unsetMonitors)
        {
            if (unsetMonitors)
                PrimaryMonitorIndex = -1;
        }

        public override string ToString() => JsonConvert.SerializeObject(this);

        public static ScreenConfig FromString(string text) => ToAndFromString<ScreenConfig>.FromString(text);

        public void InitMonitorsBaseInfo() => InitMonitorsBaseInfo(out _);

        /// <summary>
        /// The monitor count and the primary index from this session's monitors.
        /// </summary>
        public void InitMonitorsBaseInfo(out MonitorsInfo monitorsInfo)
        {
            monitorsInfo = new MonitorsInfo();
            MonitorsCount = monitorsInfo.Count;
            PrimaryMonitorIndex = monitorsInfo.PrimaryMonitorInfo()?.Index ?? 0;
        }

        public List<int> GetActiveMonitorIndexes() => ActiveMonitors.Select(item => item.Index).ToList();

        public ActiveMonitorConfig ActiveMonitorByIndex(int index) => ActiveMonitors.FirstOrDefault(item => item.Index == index);

        /// <summary>
        /// One monitor becomes the active one; -1 makes every monitor active.
        /// </summary>
        public void UpdateActiveMonitorIndexes(int index) => UpdateActiveMonitorIndexes(IndexesOf(index));

        /// <summary>
        /// The monitors of the indexes become the active ones; monitors that stay active keep their
        /// settings.
        /// </summary>
        public void UpdateActiveMonitorIndexes(List<int> indexes)
        {
            ActiveMonitors = indexes.Select(index => ActiveMonitorByIndex(index) ?? new ActiveMonitorConfig
            {
                Index = index,
                IsPrimary = index == PrimaryMonitorIndex
            }).ToList();
        }

        public bool ActiveMonitorsConfigMatch(ScreenConfig other) =>
            MultiMonitorMode == other.MultiMonitorMode && GetActiveMonitorIndexes().SequenceEqual(other.GetActiveMonitorIndexes());

        /// <summary>
        /// Whether UpdateActiveMonitorIndexes(index) with that mode would change nothing.
        /// </summary>
        public bool ActiveMonitorsConfigMatch(int index, MultiMonitorMode mode) =>
            MultiMonitorMode == mode && GetActiveMonitorIndexes().SequenceEqual(IndexesOf(index));

        /// <summary>
        /// The monitor menu's items: a monitor's index for that monitor alone, -1 for all monitors in one
        /// window, -2 for all monitors in separate windows. Gives the monitor index (-1: all) and the
        /// mode; false for an item that isn't there.
        /// </summary>
        public bool ValidateMonitorItemIndex(int itemIndex, out int monitorIndex, out MultiMonitorMode mode)
        {
            monitorIndex = itemIndex < 0 ? -1 : itemIndex;
            mode = itemIndex == -2 ? MultiMonitorMode.AllMonitorsOnMultipleWindows : MultiMonitorMode.AllMonitorsOnSingleWindow;
            return itemIndex >= -2 && itemIndex < MonitorsCount;
        }

        private List<int> IndexesOf(int index) => index < 0 ? Enumerable.Range(0, MonitorsCount).ToList() : new List<int> { index };
    }
}
