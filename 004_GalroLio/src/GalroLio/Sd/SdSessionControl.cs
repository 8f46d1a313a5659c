/*
 * Runs the sharing side of a screen session: it takes command payloads as byte arrays, sets up
 * monitors, black screen and input lock, and runs an SdDataProcessor whose callbacks it passes on
 * to the events handler. A session is normally started by SetSessionConfig, which builds the
 * screen config control, followed by Start. A start without that config logs an error and does
 * nothing. Remote mouse and keyboard data are decoded on the caller's thread and queued; the
 * inherited queue then hands them to ProcessElement. Local hooks, the mouse, keyboard, drag-drop
 * and display-change handlers, feed back into the handler, and a display change may trigger a
 * restart request. _started, changed under _startStopScreenOperationsLocker, gates most paths.
 */
using System;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.Common.Screen;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.CorpServices;
using GalroLio.DirectConnection;
using GalroLio.WinApi;

namespace GalroLio.Sd;

public class SdSessionControl : ActiveQueueProcessor<ControllingEvent>, ISdDataProcessorEventsHandler, ICoreServerDataProcessorEventsHandler, IDisposable
{
	private const string ClsName = "SdSessionControl";
	private readonly ISdSessionControlEventsHandler _eventsHandler;
	private SdScreenConfigControl _screenConfigControl;
	private readonly SystemScreenConfig _systemScreenConfig;
	private readonly IBlackScreen _blackScreen;
	private readonly IWinExtraScreenService _winBlackScreenService;
	/// <summary>
	/// Volatile because the queue thread and the hook callbacks read it while it is written under
	/// the lock.
	/// </summary>
	private volatile bool _started;
	public bool Started => _started;
	private SdDataProcessor _dataProcessor;
	private readonly object _startStopScreenOperationsLocker = new object();
	/// <summary>
	/// Replaced as a whole by each SetSessionConfig call; until then a default instance applies.
	/// </summary>
	private SdSessionParameters _sessionParameters = new SdSessionParameters();
	private readonly bool _isSecureMode;
	private readonly EventHandler _displaySettingsChanged;
	private readonly ServerSystemEvents _systemEvents;
	private bool _disposed;

	/// <summary>
	/// Any exception here is only logged, so the object can be left with some fields still null.
	/// </summary>
	public SdSessionControl(bool isSecureMode, ISdSessionControlEventsHandler eventsHandler) : base(0)
	{
		try
		{
			_eventsHandler = eventsHandler;
			_isSecureMode = isSecureMode;
			_systemScreenConfig = new SystemScreenConfig(_isSecureMode);
			// In secure mode no drag-drop handler is passed.
			_systemEvents = new ServerSystemEvents(MouseEventHandlerLocal,
				KeyboardEventHandlerLocal,
				_isSecureMode ? null : DragDropFilesEventHandlerLocal);
			// On Windows the hooks are always installed; on other systems only outside secure
			// mode.
			if (OperatingSystem.IsWindows() || !_isSecureMode)
			{
				_systemEvents?.HookMouseAndKeyboardEvents(IntPtr.Zero);
			}
			_blackScreen = SdOsObjects.NewBlackScreen();
            if (OperatingSystem.IsWindows())
            {
                // The as cast yields null when the black screen is not a WinBlackScreen.
                _winBlackScreenService = new WinBlackScreenService(_blackScreen as WinBlackScreen)
                {
                    OnBlackScreenIssue = OnBlackScreenIssue
                };
            }
			// Kept in a field so that subscribing always uses the same delegate instance.
			_displaySettingsChanged = SystemEvents_DisplaySettingsChanged;
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.Ctor", e);
		}
	}

	/// <summary>
	/// Uses a temporary config control with no black screen, so the live session state is not
	/// touched.
	/// </summary>
	public string GetDisplayConfig()
	{
		SdScreenConfigControl screenConfigControl = new SdScreenConfigControl(null);
		screenConfigControl.AddAllMonitors();
		screenConfigControl.SaveDefaultMonitorResolutions();
		string output = screenConfigControl.ToString();
		Logger.Notice("SdSessionControl.GetDisplayConfig returned " + output);
		return output;
	}

	/// <summary>
	/// The payload is optional; its first bool is restartContext. With null data it is false, which
	/// means a full start.
	/// </summary>
	public void Start(byte[] data)
	{
		try
		{
			bool restartContext = false;
			if (data != null)
			{
				var extractor = new ByteArrayExtractor(data);
				restartContext = extractor.GetBool();
			}
			Logger.Notice($"{ClsName}.Start({restartContext})");
			// Any running session is stopped before the new start.
			RestartScreenOperations(restartContext);
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.Start", e);
		}
	}

	/// <summary>
	/// With data, VDD termination follows restoreMonitorResolutions; with null it is always done.
	/// For example, a payload of (false, false) skips it.
	/// </summary>
	public void Stop(byte[] data)
	{
		try
		{
			bool restartContext = false;
			bool restoreMonitorResolutions = false;
            bool evalTerminateVddControl;
			if (data != null)
			{
				var extractor = new ByteArrayExtractor(data);
				restartContext = extractor.GetBool();
				restoreMonitorResolutions = extractor.GetBool();
				evalTerminateVddControl = restoreMonitorResolutions;
			}
			else
			{
				evalTerminateVddControl = true;
			}
			Logger.Notice($"{ClsName}.Stop({restartContext}, {restoreMonitorResolutions}, {evalTerminateVddControl})");
			StopScreenOperations(restartContext, restoreMonitorResolutions);
            if (evalTerminateVddControl)
			{
                // The wait happens only when Terminate reports that removal started. Stop then
                // returns after the virtual displays are gone.
                CommonOsObjects.VddControl.Terminate(out bool vddRemovalStarted);
				if (vddRemovalStarted)
				{
					SdScreenConfigControl.WaitForVirtualDisplaysRemoval();
				}
			}
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.Stop", e);
		}
	}

	/// <summary>
	/// Depends on _screenConfigControl from SetSessionConfig. If it is missing, _started stays
	/// false.
	/// </summary>
	private void StartScreenOperations(bool restartContext)
	{
		if (_screenConfigControl == null)
		{
			Logger.Error("SdSessionControl.StartScreenOperations: missing screen config");
			return;
		}
		try
		{
			lock (_startStopScreenOperationsLocker)
			{
				_started = true;
				// Runs on a pool thread and is not awaited, so the system config may still be
				// changing while the data processor starts. On a restart the current system config
				// is only updated, not read again.
				Task.Run(() =>
				{
					if (!restartContext)
					{
						_systemScreenConfig.Read();
						_systemScreenConfig.ChangeOnStart(_screenConfigControl);
					}
					else
					{
						_systemScreenConfig.Update(_screenConfigControl);
					}
				});
				RefreshScreenInputControl();
				CommonOsObjects.SysState.StopScreenSaver();
				if (!_isSecureMode)
                {
                    CommonOsObjects.Monitors.SubscribeToDisplaySettingsChanged(_displaySettingsChanged);
                }
				// A new processor is made on each start; the previous one was ended in
				// StopScreenOperations.
				_dataProcessor = new SdDataProcessor(this);
				// In secure mode no selected window is passed.
				_dataProcessor.Start(true, _sessionParameters.EvalScreenModifications, _screenConfigControl, _isSecureMode ? null : _sessionParameters.SelectedWindow, _winBlackScreenService);
			}
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.StartScreenOperations", e);
		}
	}

	/// <summary>
	/// Does nothing when not started, so the stop at the start of RestartScreenOperations is
	/// harmless on a first start.
	/// </summary>
	private void StopScreenOperations(bool restartContext, bool restoreMonitorResolutions)
	{
		try
		{
			lock (_startStopScreenOperationsLocker)
			{
				if (!_started)
				{
					return;
				}
				// Cleared under the lock, so a start that takes the lock next keeps its own flag.
				_started = false;
				// On a restart the config control, black screen and input lock stay as they are,
				// so the next start reuses them. A full stop restores the system config and
				// discards the config control. The next start then needs a new SetSessionConfig.
				if (!restartContext)
				{
					_systemScreenConfig.Restore(false);
					if (restoreMonitorResolutions)
					{
						_screenConfigControl.RestoreMonitorResolutions();
					}
					_blackScreen.SetEnabled(false);
					_systemEvents?.SetLockInput(false);
					_screenConfigControl = null;
				}
				_dataProcessor.Terminate();
				if (!_isSecureMode)
                {
                    CommonOsObjects.Monitors.UnsubscribeFromDisplaySettingsChanged(SystemEvents_DisplaySettingsChanged);
                }
			}
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.StopScreenOperations", e);
		}
	}

	private void RestartScreenOperations(bool restartContext)
	{
		StopScreenOperations(restartContext, false);
		StartScreenOperations(restartContext);
	}

	public bool IsMeetingInProgress()
	{
		return _sessionParameters.IsMeetingInProgress;
	}

	public bool ScreenDataWasRead(int monitorIndex)
	{
		return _eventsHandler.ScreenDataWasRead(monitorIndex);
	}

	public int SendScreenData(int monitorIndex, byte[] screenData, int screenDataLength)
	{
		_eventsHandler.SendScreenData(monitorIndex, screenData, screenDataLength);
		// Returns 1 whatever the handler did.
		return 1;
	}

	public void ClearScreenData(int monitorIndex)
	{
		_eventsHandler.ClearScreenData(monitorIndex);
	}

	public void IdleModeChanged(IdleMode idleMode, IdleMode prevIdleMode)
	{
		// prevIdleMode is not passed on.
		_eventsHandler.IdleModeChanged(idleMode);
	}

	public void OnBlackScreenIssue(int monitorIndex)
	{
		// The monitor index is dropped.
		_eventsHandler.OnBlackScreenIssue();
	}

    public void CreateSnapshotCancelled()
    {
		_eventsHandler.OnCreateSnapshotCancelled();
    }

    /// <summary>
    /// Uses its own temporary config control, not the session's, and returns false on any
    /// exception.
    /// </summary>
    public bool ApplyVddConfig(bool installDriverEnabled, ScreenConfig screenConfig)
	{
		try
		{
            SdScreenConfigControl screenConfigControl = new SdScreenConfigControl(_blackScreen);
            return screenConfigControl.ApplyVddConfig(installDriverEnabled, screenConfig.Vdd.Enabled, screenConfig.Vdd.ClientMonitors);
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.ApplyVddConfig", e);
			return false;
		}
	}

	public void OnVddConfigApplied()
	{
		try
		{
			// Only an existing, initialized black screen is told about the size change.
			if (_blackScreen is { IsInitialized: true })
			{
				_blackScreen.OnScreenSizeUpdate();
			}
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.OnVddConfigApplied", e);
		}
	}

	public bool ApplySavedMonitorResolutions(ScreenConfig screenConfig)
	{
		try
		{
			SdScreenConfigControl screenConfigControl = new SdScreenConfigControl(_blackScreen);
			return screenConfigControl.ApplySavedMonitorResolutions(screenConfig);
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.ApplySavedMonitorResolutions", e);
			return false;
		}
	}

	/// <summary>
	/// Payload order: session parameters (GetString(typeof(short))), restartSession bool, reset
	/// bool, then screen config (GetString(typeof(int))).
	/// </summary>
	public void SetSessionConfig(byte[] data)
	{
		try
		{
			var extractor = new ByteArrayExtractor(data);
			_sessionParameters = ToAndFromString<SdSessionParameters>.FromStringNoNull(extractor.GetString(typeof(short)), true);
			bool restartSession = extractor.GetBool();
			bool reset = extractor.GetBool();
			ScreenConfig screenConfig = ScreenConfig.FromString(extractor.GetString(typeof(int)));
			// While stopped a new control is built each time. While running the existing one is
			// reused, so changes reach the live processor.
			if (!_started || _screenConfigControl == null)
			{
				_screenConfigControl = new SdScreenConfigControl(_blackScreen);
			}
			_screenConfigControl.ApplyConfig(screenConfig, restartSession, !_isSecureMode, out var restartNeeded);
			// Only in secure mode, before start and outside a restart. If the active primary
			// monitor's real size differs from the configured one, a restart is requested on a
			// pool thread.
			if (!_started && !restartSession && _isSecureMode && _screenConfigControl.GetActiveMonitorIndexes().Contains(_screenConfigControl.PrimaryMonitorIndex))
            {
                MonitorInfo monitorInfo = new MonitorsInfo().PrimaryMonitorInfo();
                if (!monitorInfo.ScreenRect.Size.Equals(_screenConfigControl.ActiveMonitorByIndex(_screenConfigControl.PrimaryMonitorIndex).Size))
                {
                    Logger.Notice("SdSessionControl.SetSessionConfig: primary monitor size mismatch detected");
                    Task.Run(() =>
                    {
                        _eventsHandler.SendRestartSessionRequest();
                    });
                }
            }
			// When stopped or when reset is set, the call ends after applying the config and
			// restartNeeded is ignored. For example, started with reset true returns here.
			if (!_started | reset)
			{
				return;
			}
			if (restartNeeded)
			{
				_eventsHandler.SendRestartSessionRequest();
			}
			else
			{
				// No restart is needed, so cursor drawing and black screen or lock are applied to
				// the running session.
				_dataProcessor.UpdateDrawCursor(screenConfig.DrawCursor);
				RefreshScreenInputControl();
			}
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.SetSessionConfig", e);
		}
	}

    public void ResetModifications()
    {
        try
        {
			// Has an effect only when the session parameters enable evaluation of screen
			// modifications and a session is running.
			if (!_sessionParameters.EvalScreenModifications)
			{
				return;
			}
            if (_started && _dataProcessor != null)
            {
                _dataProcessor.ResetModifications();
            }
        }
        catch (Exception e)
        {
            Logger.Error("SdSessionControl.SetSessionConfig", e);
        }
    }

    private void RefreshScreenInputControl()
	{
		try
        {
            _blackScreen.SetEnabled(_screenConfigControl.InputControl.BlackScreen);
            _systemEvents?.SetLockInput(_screenConfigControl.InputControl.LockInput);
        }
		catch (Exception e)
        {
            Logger.Error("SdSessionControl.RefreshScreenInputControl", e);
        }
	}

	/// <summary>
	/// Decode failures are logged and the event is dropped; successful ones are handled later on
	/// the queue thread.
	/// </summary>
	public void OnMouseData(byte[] data)
	{
		try
		{
			var mouseData = new RaMouseData();
			mouseData.Decode(data);
			Enqueue(new ControllingEvent(mouseData));
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.OnMouseData", e);
		}
	}

	public void OnKeyboardData(byte[] data)
	{
		try
		{
			var keyboardData = new RaKeyboardData();
			keyboardData.Decode(data);
			Enqueue(new ControllingEvent(keyboardData));
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.OnKeyboardData", e);
		}
	}

	/// <summary>
	/// Events that arrive while stopped are discarded, not kept. If mouse data is set, any keyboard
	/// data in the same event is ignored.
	/// </summary>
	protected override void ProcessElement(ControllingEvent element)
	{
		if (!_started)
		{
			return;
		}
		if (element.MouseData != null)
		{
			_dataProcessor?.OnMouseData(element.MouseData);
			return;
		}
		if (element.KeyboardData != null)
		{
			_dataProcessor?.OnKeyboardData(element.KeyboardData);
		}
	}

	/// <summary>
	/// Ignored unless a session and processor are running.
	/// </summary>
	public void PasteWindowsPassword(byte[] data)
	{
		try
		{
			if (_started && _dataProcessor != null)
			{
                var extractor = new ByteArrayExtractor(data);
				string password = extractor.GetString(typeof(short));
				_dataProcessor.PasteWindowsPassword(password);
			}
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.PasteWindowsPassword", e);
		}
	}
	#region SystemEvents

	private void MouseEventHandlerLocal(object sender, MouseEventHandlerArgs e)
	{
		try
		{
			if (_started && _dataProcessor != null)
			{
				// Only events carrying a special icon id reach the processor.
				if (e.SpecialIconId == SpecialIconId.Undefined)
				{
					return;
				}
				_dataProcessor.MouseEventDetected(e.SpecialIconId);
			}
		}
		catch (Exception exc)
		{
			Logger.Error("SdSessionControl.MouseEventHandlerLocal", exc);
		}
	}

	private void KeyboardEventHandlerLocal(object sender, KeyboardEventArgs e)
	{
		try
		{
			if (!_started)
			{
				return;
			}
            // The toggle combination counts only when input is neither locked nor blacked out.
            if (_screenConfigControl.InputControl.LockInput)
            {
                return;
            }
            if (_screenConfigControl.InputControl.BlackScreen)
            {
                return;
            }
            if (e.DetectedKeyCombinations.ToggleClientsControl)
            {
				_eventsHandler.SendToggleControlEnabledRequest();
            }
		}
		catch (Exception exc)
		{
			Logger.Error("SdSessionControl.KeyboardEventHandlerLocal", exc);
		}
	}

	private void DragDropFilesEventHandlerLocal(object sender, DragDropFilesEventArgs e)
	{
		try

		{
			// Files dropped while no session runs are ignored.
			if (!_started)
			{
				return;
			}
            _eventsHandler.OnDragDropFiles(DragDropFiles.Instance.SerializeFiles(e.Files));
		}
		catch (Exception exc)
		{
			Logger.Error("SdSessionControl.DragDropFilesEventHandlerLocal", exc);
		}
	}

	private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
	{
		try
		{
			if (_screenConfigControl == null)
			{
				return;
			}
			// Skips changes made while the config control itself is changing display settings.
			if (SdScreenConfigControl.DisplaySettingsChangeInProgress)
			{
				return;
			}
			_blackScreen.OnScreenSizeUpdate();
			bool restartNeeded = false;
            MonitorsInfo monitorsInfo = new MonitorsInfo();
			// Any change in the monitor count, or any active monitor whose size or rectangle
			// changed, asks for a restart. For example, a monitor going from 1920x1080 to 1280x720
			// does.
			if (monitorsInfo.Count != _screenConfigControl.MonitorsCount)
			{
				restartNeeded = true;
			}
			else
			{
				foreach (ActiveMonitorConfig config in _screenConfigControl.ActiveMonitors)
				{
					if (!config.Size.Equals(monitorsInfo.MonitorInfoByIndex(config.Index).ScreenRect.Size))
					{
						restartNeeded = true;
						break;
					}
					if (!config.ScreenRect.Equals(monitorsInfo.MonitorInfoByIndex(config.Index).ScreenRect))
					{
						restartNeeded = true;
						break;
					}
				}
			}
			if (restartNeeded)
			{
				_eventsHandler.SendRestartSessionRequest();
			}
		}
		catch (Exception exc)
		{
			Logger.Error("SdSessionControl.SystemEvents_DisplaySettingsChanged", exc);
		}
	}

	/// <summary>
	/// Only while a session runs, the system screen config is restored with true when the OS
	/// session ends.
	/// </summary>
	public void OnOsEndSession()
    {
        if (!_started)
        {
	        return;
        }
        _systemScreenConfig.Restore(true);
    }

    #endregion
    #region Dispose

    public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// _disposed makes repeated calls do nothing. With disposing false (from the finalizer) the
	/// stop and the event hooks are skipped, but the black screen and the VDD control are still
	/// ended.
	/// </summary>
	protected virtual void Dispose (bool disposing)
	{
		try
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			if (disposing)
			{
				Stop();
				_systemEvents?.Dispose();
			}
			_blackScreen.Terminate();
            CommonOsObjects.VddControl.Terminate(out bool vddRemovalStarted);
		}
		catch (Exception e)
		{
			Logger.Error("SdSessionControl.Dispose", e);
		}
	}

	~SdSessionControl()
	{
		Dispose(false);
	}

	#endregion
}
