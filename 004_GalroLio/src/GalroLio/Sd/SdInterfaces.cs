using System;
using GalroLio.Common;
using GalroLio.Common.Screen;

namespace GalroLio.Sd;

/// <summary>
/// The session view's side of AppControl: told of session start and stop, of the connections, and
/// of the end of the process.
/// </summary>
public interface IAppControlEventsHandler {
	void OnSessionStart();
	void OnSessionStop();
	void SetConnectionsInfo(string connectionsInfo);
	void OnTerminateCommand();
}

/// <summary>
/// Where SdSessionControl sends what the session produces (AppControl: the screen buffer and the
/// channel).
/// </summary>
public interface ISdSessionControlEventsHandler {
	bool ScreenDataWasRead(int monitorIndex);
	void SendScreenData(int monitorIndex, byte[] screenData, int screenDataLength);
	void ClearScreenData(int monitorIndex);
	void IdleModeChanged(IdleMode idleMode);
	void OnBlackScreenIssue();
	void OnCreateSnapshotCancelled();
	void SendRestartSessionRequest();
	void SendToggleControlEnabledRequest();
	void OnDragDropFiles(string draggedFiles);
}

/// <summary>
/// The data processor's handler in the session helper: the engine's events plus the screen data
/// path through the helper's buffer.
/// </summary>
public interface ISdDataProcessorEventsHandler : ICoreServerDataProcessorEventsHandler {
	bool ScreenDataWasRead(int monitorIndex);
	int SendScreenData(int monitorIndex, byte[] screenData, int screenDataLength);
	void ClearScreenData(int monitorIndex);
}

/// <summary>
/// The session events of the data processor, as the engine's own data processor reports them.
/// </summary>
public interface ICoreServerDataProcessorEventsHandler {
	bool IsMeetingInProgress();
	void IdleModeChanged(IdleMode idleMode, IdleMode prevIdleMode);
	void OnBlackScreenIssue(int monitorIndex);
	void CreateSnapshotCancelled();
}

/// <summary>
/// The screen's share of the session: blanking the local screen while the session runs.
/// </summary>
public interface IBlackScreen {
	bool Enabled { get; }
	bool IsInitialized { get; }
	WinApi.MagnifierCaptureWrapper.ScreenInfo GetScreenInfo(int deviceIndex);
	void OnScreenSizeUpdate();
	void SetEnabled(bool enabled);
	void Terminate();
}

/// <summary>
/// The buffer that the screen data of each monitor goes through to the engine.
/// </summary>
public interface ISdWriteController : IDisposable {
	void Write(int monitorIndex, byte[] data, int length);
	void Clear(int monitorIndex);
	bool ScreenDataWasRead(int monitorIndex);
}

public delegate void MouseEventHandler(object sender, MouseEventHandlerArgs e);

public delegate void KeyboardEventHandler(object sender, KeyboardEventArgs e);

/// <summary>
/// A local keyboard hook: reports key combinations and, with DisableLocalInput, swallows local keys.
/// </summary>
public interface IInternalKeyboardEvents {
	event KeyboardEventHandler KeyboardEventHandler;
	bool DisableLocalInput { get; set; }
	void Hook(IntPtr hWnd);
	void Unhook();
}

/// <summary>
/// A local mouse hook: reports special pointer states and, with DisableLocalInput, swallows local
/// mouse input.
/// </summary>
public interface IInternalMouseEvents {
	event MouseEventHandler MouseEventHandler;
	bool DisableLocalInput { get; set; }
	void Hook(IntPtr hWnd);
	void Unhook();
}
