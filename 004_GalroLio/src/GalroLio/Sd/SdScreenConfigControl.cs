/*
 * Manages the monitor layout and screen settings for a session: it builds the active monitor list
 * from the system, merges an incoming ScreenConfig into the current one and reports whether a
 * restart is needed, changes monitor resolutions, and loads or unloads the display driver behind
 * VddControl. Resolution changes share one pattern: take a fresh MonitorsInfo snapshot, wrap the
 * edits in StartConfigChanges and CompleteConfigChanges, and raise the static
 * DisplaySettingsChangeInProgress flag for the duration. The optional black screen is switched off
 * before displays change and is either turned back on or told the screen size changed, depending
 * on the outcome. ControllingEvent is a small holder for one mouse or one keyboard input record.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.Log;

namespace GalroLio.Sd;

public class SdScreenConfigControl : ScreenConfig
{
    /// <summary>
    /// Prefix for log messages, joined with the method name.
    /// </summary>
    private const string ClsName = "SdScreenConfigControl";
    /// <summary>
    /// Static, so it is shared by every instance; it counts nested display changes that are
    /// currently running.
    /// </summary>
    private static int _displaySettingsChangeInProgressCounter;
    /// <summary>
    /// May be null; every use except the one in ApplyVddConfig's finally checks for null first, and
    /// that one only runs after ConditionalTurnOffBlackScreen has proved it non-null.
    /// </summary>
    private readonly IBlackScreen _blackScreen;

    /// <summary>
    /// True while any caller has set it true more times than false. For example, two sets to true
    /// and one set to false leave the counter at 1, so the flag is still true.
    /// </summary>
    public static bool DisplaySettingsChangeInProgress
    {
        get => _displaySettingsChangeInProgressCounter > 0;
        set
        {
            if (value) _displaySettingsChangeInProgressCounter++;
            else _displaySettingsChangeInProgressCounter--;

            // Clamps the counter so an extra false cannot drive it negative and hide a later true.
            if (_displaySettingsChangeInProgressCounter < 0) _displaySettingsChangeInProgressCounter = 0;
        }
    }

    public SdScreenConfigControl(IBlackScreen blackScreen) : base(true)
    {
        _blackScreen = blackScreen;
    }

    /// <summary>
    /// Rebuilds ActiveMonitors from the monitors the system reports. Any exception is logged and
    /// swallowed, which can leave the list partly filled.
    /// </summary>
    public void AddAllMonitors()
    {
        try
        {
            InitMonitorsBaseInfo(out var monitorInfo);

            UpdateActiveMonitorIndexes(-1);
            // The indexes are copied into their own list before ActiveMonitors is emptied and
            // rebuilt from them.
            var monitorsToAdd = new List<int>();
            monitorsToAdd.AddRange(GetActiveMonitorIndexes());
            ActiveMonitors.Clear();

            foreach (var index in monitorsToAdd) AddActiveMonitor(monitorInfo.MonitorInfoByIndex(index));
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + ".AddAllMonitors", ex);
        }
    }

    private void AddActiveMonitor(MonitorInfo monitorInfo)
    {
        var activeMonitorConfig = new ActiveMonitorConfig
        {
            Index = monitorInfo.Index,
            DeviceIndex = monitorInfo.DeviceIndex,
            IsPrimary = monitorInfo.IsPrimary,
            Size = monitorInfo.ScreenRect.Size,
            ScreenRect = monitorInfo.ScreenRect,
            Resolutions = CommonOsObjects.Monitors.EnumerateResolutions(monitorInfo)
        };
        // Guarantees at least one resolution by falling back to the monitor's current size when
        // enumeration returns nothing.
        if (activeMonitorConfig.Resolutions.Count == 0) activeMonitorConfig.Resolutions.Add(new ScreenResolution(activeMonitorConfig.Size));
        ActiveMonitors.Add(activeMonitorConfig);
    }

    /// <summary>
    /// Merges the incoming config into this one. restartRequired becomes true when a setting that
    /// needs a restart actually changed. LockInput, FrameRateMode and DrawCursor are copied without
    /// ever requiring a restart.
    /// </summary>
    public void ApplyConfig(ScreenConfig screenConfig, bool coreSessionStarted, bool applyMonitorsChanges, out bool restartRequired)
    {
        restartRequired = false;
        if (BitmapQualityMode != screenConfig.BitmapQualityMode && RaBitmapQuality.GetValidModes(true, new RaVersionInfo(true)).Contains(screenConfig.BitmapQualityMode))
        {
            BitmapQualityMode = screenConfig.BitmapQualityMode;
            restartRequired = true;
        }

        if (BitmapSizeMode != screenConfig.BitmapSizeMode)
        {
            BitmapSizeMode = screenConfig.BitmapSizeMode;
            restartRequired = true;
        }

        if (AutoAdjustBitmapSize != screenConfig.AutoAdjustBitmapSize)
        {
            AutoAdjustBitmapSize = screenConfig.AutoAdjustBitmapSize;
            // Only turning auto-adjust on needs a restart; turning it off does not.
            if (AutoAdjustBitmapSize) restartRequired = true;
        }

        if (DisableAero != screenConfig.DisableAero)
        {
            DisableAero = screenConfig.DisableAero;
            restartRequired = true;
        }

        if (DisableDesktopWallpaper != screenConfig.DisableDesktopWallpaper)
        {
            DisableDesktopWallpaper = screenConfig.DisableDesktopWallpaper;
            restartRequired = true;
        }

        if (InputControl.BlackScreen != screenConfig.InputControl.BlackScreen)
        {
            InputControl.BlackScreen = screenConfig.InputControl.BlackScreen;
            restartRequired = true;
        }

        InputControl.LockInput = screenConfig.InputControl.LockInput;
        FrameRateMode = screenConfig.FrameRateMode;
        DrawCursor = screenConfig.DrawCursor;

        // A count of 0 means no value has been set yet, so the incoming count is taken without
        // requiring a restart.
        if (MonitorsCount == 0)
        {
            MonitorsCount = screenConfig.MonitorsCount;
        }
        else
        {
            if (MonitorsCount != screenConfig.MonitorsCount)
            {
                MonitorsCount = screenConfig.MonitorsCount;
                restartRequired = true;
            }
        }

        // A negative index likewise means unset.
        if (PrimaryMonitorIndex < 0)
        {
            PrimaryMonitorIndex = screenConfig.PrimaryMonitorIndex;
        }
        else
        {
            if (PrimaryMonitorIndex != screenConfig.PrimaryMonitorIndex)
            {
                PrimaryMonitorIndex = screenConfig.PrimaryMonitorIndex;
                restartRequired = true;
            }
        }

        DefaultMonitorResolutions = null;
        if (screenConfig.DefaultMonitorResolutions != null)
            DefaultMonitorResolutions = new List<ScreenResolution>(screenConfig.DefaultMonitorResolutions);

        screenConfig.Vdd.Copy(Vdd);

        var monitorsConfigMatch = true;
        // A null or empty incoming monitor list keeps the current layout. A mismatch replaces the
        // indexes and the multi-monitor mode and forces a restart.
        if (screenConfig.ActiveMonitors != null && screenConfig.ActiveMonitors.Count > 0 && !ActiveMonitorsConfigMatch(screenConfig))
        {
            UpdateActiveMonitorIndexes(screenConfig.GetActiveMonitorIndexes());
            MultiMonitorMode = screenConfig.MultiMonitorMode;
            monitorsConfigMatch = false;
            restartRequired = true;
        }

        foreach (var monitor in ActiveMonitors)
        {
            var monitorConfig = screenConfig.ActiveMonitorByIndex(monitor.Index);
            // Each current monitor is paired by Index with the incoming monitor entry, and Copy is
            // called on that pair with false as its second argument.
            monitorConfig.Copy(monitor, false);
        }


        // Resolutions are applied live only when the monitor layout matched. When it did not, a
        // restart is already required anyway. Non-short-circuit & is used, which does not change
        // the result for bools.
        if (applyMonitorsChanges & coreSessionStarted & monitorsConfigMatch)
        {
            restartRequired |= SetMonitorResolutions(ActiveMonitors);
        }
    }

    /// <summary>
    /// With vddEnabled false, it unloads the driver if it is loaded. Otherwise it makes sure the
    /// driver is installed and loaded, adds one display for each client monitor beyond those
    /// already present, waits for them to appear, copies their device indexes into clientMonitors
    /// and applies the client sizes. The finally block either re-enables the black screen on
    /// failure or notifies it of the new size on success.
    /// </summary>
    public bool ApplyVddConfig(bool installDriverEnabled, bool vddEnabled, List<ActiveMonitorConfig> clientMonitors)
    {
        const string method = ClsName + ".ApplyVddConfig";
        Logger.Notice($"{method}: installDriverEnabled={installDriverEnabled}, vddEnabled={vddEnabled}");
        DisplaySettingsChangeInProgress = true;
        
        var blackScreenWasChangedToOff = false;
        var success = false;
        try
        {
            if (!vddEnabled)
            {
                // Nothing to unload counts as success. success stays false here, so finally
                // neither re-enables nor notifies the black screen.
                if (!CommonOsObjects.VddControl.IsDriverLoaded) return true;

                blackScreenWasChangedToOff = ConditionalTurnOffBlackScreen();
                if (CommonOsObjects.VddControl.UnloadDriver(out var needWait))
                {
                    success = true;
                    if (needWait) WaitForVirtualDisplaysRemoval();
                }

                return success;
            }

            if (!CommonOsObjects.VddControl.IsDriverLoaded && !CommonOsObjects.VddControl.ConditionalDriverInstallation(installDriverEnabled)) return false;
 
            if (clientMonitors == null)
            {
                Logger.Error(method + " failed: client monitors info is missing");
                return false;
            }

            if (CommonOsObjects.SysState.CurrentSessionIsRemote())
            {
                Logger.Error(method + ": turning on VDD canceled in remote session");
                return false;
            }
            
            
            // Loading is refused in a remote session, checked just above.
            if (!CommonOsObjects.VddControl.LoadDriver()) return false;

            var monitorsInfo = new MonitorsInfo();
            Logger.Notice($"{method}: count={monitorsInfo.Count}, required={clientMonitors.Count}");

            blackScreenWasChangedToOff = ConditionalTurnOffBlackScreen();

            var addDisplaysSuccess = true;
            for (var i = 0; i < clientMonitors.Count; i++)
            {
                // Existing monitors fill the first slots. With 1 monitor present and 3 client
                // monitors, only i = 1 and i = 2 get AddDisplay calls.
                if (i <= monitorsInfo.Count - 1) continue;

                var clientSizes = new List<Size>(clientMonitors[i].Resolutions.Count); 

                clientSizes.AddRange(clientMonitors[i].Resolutions.Select(item => new Size(item.X, item.Y)));
                Logger.Notice($"{method}.Add index={i}, sizes.count={clientSizes.Count}");

                if (!CommonOsObjects.VddControl.AddDisplay(clientSizes))
                {
                    Logger.Error($"{method}.AddDisplay({i}): failure");
                    addDisplaysSuccess = false;
                    // A failed add unloads the driver and stops adding, so no partial set of
                    // displays is left loaded.
                    CommonOsObjects.VddControl.UnloadDriver(out _);
                    break;
                }
            }

            if (!addDisplaysSuccess) return false;
            Logger.Notice(method + $".AddDisplays: done");

            if (!WaitForVirtualDisplays(clientMonitors.Count, ref monitorsInfo)) return false;

            success = true;
            for (var i = 0; i < clientMonitors.Count; i++)
            {
                // Relies on the refreshed snapshot from WaitForVirtualDisplays, whose position i
                // matches client monitor i.
                clientMonitors[i].DeviceIndex = monitorsInfo.MonitorInfoByIndex(i).DeviceIndex;
            }
            
            // The result is ignored; the method reports success once the displays exist.
            SetMonitorResolutions(clientMonitors);
            
            return true;
        }
        finally
        {
            DisplaySettingsChangeInProgress = false;
            if (!success & blackScreenWasChangedToOff) _blackScreen.SetEnabled(true);
            if (success) _blackScreen?.OnScreenSizeUpdate(); 
        }
    }


    /// <summary>
    /// Polls up to 5 times with a 3000 ms delay before each try, about 15 seconds in total. Each
    /// round retries device activation and extended topology until each one succeeds once. Through
    /// ref, it hands the caller the last snapshot it took.
    /// </summary>
    private bool WaitForVirtualDisplays(int expectedCount, ref MonitorsInfo mi)
    {
        const string method = ClsName + ".WaitForVirtualDisplays";
        Logger.Notice($"{method}, expectedCount={expectedCount}");

        var complete = mi.Count >= expectedCount;
        if (!complete)
        {
            var active = false;
            var topologyExtended = false;
            for (var counter = 0; counter < 5; counter++)
            {
                CommonOsObjects.Kernel.DelayTask(3000).Wait();

                if (!active)
                {
                    if (OperatingSystem.IsWindows())
                    {
                        active = CommonOsObjects.Monitors.ActivateDevicesById("MSP360VDD", out bool changed);
                        Logger.Notice($"{method}.Activate: {active}, devices changed {changed}");
                    }
                    else
                    {
                        // Outside Windows no activation step exists, so the device is treated as
                        // active.
                        active = true;
                    }
                }

                if (!topologyExtended) topologyExtended = CommonOsObjects.Monitors.SetDisplayTopologyExtended();

                mi = new MonitorsInfo();
                // Success also requires the snapshot to report no errors, not just enough
                // monitors.
                if (mi.Count >= expectedCount && string.IsNullOrEmpty(mi.Errors))
                {
                    complete = true;
                    break;
                }
            }
        }

        if (complete) Logger.Notice(method + $" successfully completed");
        else Logger.Error(method + $": timeout exceeded");

        return complete;
    }

    /// <summary>
    /// On Windows it checks up to 5 times whether the device is still active and waits 3000 ms
    /// after each failed check. It returns false if the device never goes inactive. On other
    /// platforms it returns true at once.
    /// </summary>
    public static bool WaitForVirtualDisplaysRemoval()
    {
        if (OperatingSystem.IsWindows())
        {
            var complete = false;
            for (var counter = 0; counter < 5; counter++)
            {
                if (!CommonOsObjects.Monitors.DeviceIsActive("MSP360VDD"))
                {
                    complete = true;
                    break;
                }

                CommonOsObjects.Kernel.DelayTask(3000).Wait();
            }

            return complete;
        }

        return true;
    }

    /// <summary>
    /// Returns false when nothing was saved; otherwise it returns the result of
    /// SetMonitorResolutions.
    /// </summary>
    public bool ApplySavedMonitorResolutions(ScreenConfig screenConfig)
    {
        if (screenConfig.SavedMonitors == null) return false;
        return SetMonitorResolutions(screenConfig.SavedMonitors);
    }

    /// <summary>
    /// Records one resolution for each of the first MonitorsCount monitors, falling back to the
    /// screen rectangle's size when none can be read. On an exception the list keeps the entries
    /// gathered so far.
    /// </summary>
    public void SaveDefaultMonitorResolutions()
    {
        try
        {
            DefaultMonitorResolutions = new List<ScreenResolution>();

            var mInfo = new MonitorsInfo();

            for (var i = 0; i < MonitorsCount; i++)
            {
                var monitorInfo = mInfo.MonitorInfoByIndex(i);

                var resolution = CommonOsObjects.Monitors.GetResolution(monitorInfo);
                if (resolution == null) resolution = new ScreenResolution(monitorInfo.ScreenRect.Size);

                DefaultMonitorResolutions.Add(resolution);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + ".SaveDefaultScreenResolutions", ex);
        }
    }

    /// <summary>
    /// Matches each config to a live monitor by DeviceIndex and sets its Size as the resolution.
    /// Monitors whose current resolution is unknown or already equal are skipped. The return value
    /// is true when at least one monitor differed from its target, whatever SetResolution then
    /// reports. The black screen is turned off before the first change and is not turned back on
    /// here.
    /// </summary>
    private bool SetMonitorResolutions(List<ActiveMonitorConfig> monitors)
    {
        if (monitors == null) return false;

        var operationName = $"{ClsName}.SetMonitorResolutions";
        var success = false;
        var needApply = false;
        // Set before the try and cleared in finally, so the counter stays balanced even when an
        // exception is thrown.
        DisplaySettingsChangeInProgress = true;
        try
        {
            var mInfo = new MonitorsInfo();
            if (CommonOsObjects.Monitors.StartConfigChanges())
            {
                foreach (var monitorConfig in monitors)
                {
                    var monitorInfo = mInfo.MonitorInfoByDeviceIndex(monitorConfig.DeviceIndex);
                    var currentResolution = CommonOsObjects.Monitors.GetResolution(monitorInfo);
                    if (currentResolution == null) continue;
                    var newResolution = new ScreenResolution(monitorConfig.Size);
                    if (currentResolution.CompareTo(newResolution) == 0) continue;

                    success = true;
                    ConditionalTurnOffBlackScreen();

                    needApply |= CommonOsObjects.Monitors.SetResolution(monitorInfo, newResolution);
                }
                // Called even when nothing changed, with needApply telling it whether to commit.
                CommonOsObjects.Monitors.CompleteConfigChanges(needApply);

                if (needApply) _blackScreen?.OnScreenSizeUpdate();
            }
        }
        catch (Exception ex)
        {
            Logger.Error(operationName, ex);
        }
        finally
        {
            DisplaySettingsChangeInProgress = false;
        }
        return success;
    }

    /// <summary>
    /// Pairs saved resolutions with monitors by position, limited by both counts. With 3 saved
    /// entries and 2 monitors now, only the first 2 are restored. Errors are logged with only their
    /// message.
    /// </summary>
    public void RestoreMonitorResolutions()
    {
        if (DefaultMonitorResolutions == null) return;

        try
        {
            var mInfo = new MonitorsInfo();
            var needApply = false;
            if (CommonOsObjects.Monitors.StartConfigChanges())
            {
                for (var i = 0; i < mInfo.Count && i < DefaultMonitorResolutions.Count; i++)
                {
                    var monitorInfo = mInfo.MonitorInfoByIndex(i);
                    var currentResolution = CommonOsObjects.Monitors.GetResolution(monitorInfo);
                    if (currentResolution == null) continue;

                    if (DefaultMonitorResolutions[i].CompareTo(currentResolution) != 0)
                        needApply |= CommonOsObjects.Monitors.SetResolution(monitorInfo, DefaultMonitorResolutions[i]);
                }

                CommonOsObjects.Monitors.CompleteConfigChanges(needApply);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + ".RestoreMonitorResolutions: " + ex.Message);
        }
    }

    /// <summary>
    /// Returns true only when it actually switched the black screen off, so callers know whether to
    /// switch it back on.
    /// </summary>
    private bool ConditionalTurnOffBlackScreen()
    {
        if (_blackScreen == null || !_blackScreen.Enabled) return false;
        _blackScreen.SetEnabled(false);
        return true;
    }


}

/// <summary>
/// Each constructor fills one of the two fields and leaves the other at its default value.
/// </summary>
public class ControllingEvent
{
    public readonly RaMouseData MouseData;
    public readonly RaKeyboardData KeyboardData;

    public ControllingEvent(RaMouseData mouseData)
    {
        MouseData = mouseData;
    }

    public ControllingEvent(RaKeyboardData keyboardData)
    {
        KeyboardData = keyboardData;
    }
}
