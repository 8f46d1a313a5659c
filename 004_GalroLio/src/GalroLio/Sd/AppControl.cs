/*
 * Runs one end of a session as a local net server that other processes reach through the port or
 * unix file name it publishes. Start parses the arguments and sets up logging. It creates the
 * session control, starts the listener, publishes how to reach it through SdFiles, and only then
 * creates the screen data writer and the file system handler. Incoming commands reach OnNetCommand
 * and are routed by their string name to the session control, the view events handler or a private
 * helper. Most request helpers read a reply command name as the first string of the payload and
 * answer under that name. The session control gets this object as its
 * ISdSessionControlEventsHandler, and the public Send/On methods push screen data, idle changes,
 * clipboard data and requests back out.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;
using GalroLio.Log;

namespace GalroLio.Sd;

public class AppControl : RaNetServerLocalBase, ISdSessionControlEventsHandler {
	/// <summary>
	/// protocol and view handlers
	/// </summary>
	private readonly IAppControlEventsHandler _eventsHandler;

	/// <summary>
	/// Defines if access to Server control and session might require user confirmation on Master side
	/// </summary>
	private bool _secureMode;

	/// <summary>
	/// Manages local session and capturing data
	/// </summary>
	private SdSessionControl _sessionControl;

	/// <summary>
	/// Keeps session data buffer
	/// </summary>
	private ISdWriteController _dataWriter;

	/// <summary>
	/// Handles requests related to file system;
	/// </summary>
	private FileSystemAccessRequestsHandler _fileSystemRequestsHandler;

	/// <summary>
	/// False until Start has parsed the arguments; Start also passes it to the session control and,
	/// off Windows, into the SdFiles record.
	/// </summary>
	public bool SecureMode => _secureMode;

	/// <summary>
	/// Decrypts only two payloads: keyboard data and pasted Windows passwords. Mouse and other data
	/// are used as received.
	/// </summary>
	private readonly SdEncryption _encryption = new SdEncryption();

	/// <summary>
	/// Class initializer
	/// </summary>
	/// <param name="eventsHandler">Session view window events handler</param>
	public AppControl(IAppControlEventsHandler eventsHandler) : base(RaConfigStatic.SdConsoleServerId, RaConfigStatic.SdConsoleNetMainObjectsPrefix, new RaChannelConnectionIdentity(RaChannelConnectionType.Local, null), nameof(AppControl)) {
		// The constructor only stores the handler; nothing listens until Start is called.
		_eventsHandler = eventsHandler;
	}

	/// <summary>
	/// Start cloudRD console services
	/// </summary>
	public bool Start(string[] args) {
		// When parsing fails (fewer than two args or no leading "run"), Start returns false before
		// logging, the session control or the listener are created.
		AppStartArgs appStartArgs = new();
		if (!appStartArgs.Parse(args)) {
			return false;
		}

		// Sync and logging are configured first so that the start notice and any later errors can
		// be written.
		CommonOsObjects.Sync.Config(RaFolders.SyncPath());
		RaLoggerConfig.InitAppLog(false);
		Logger.Notice($"{RaConfigStatic.SdConsoleProcessName} started, session {CommonOsObjects.App.CurrentSessionId}, args: {appStartArgs.LogString}");

		// Config and thread culture setup run in the background so Start does not wait for them.
		// Failures only get logged, and the inner exception is used because Task.Exception is an
		// AggregateException.
		Task.Run(() => {
			RaConfig.Instance.Idle();
			LanguageHelper.SetThreadCulture();
		}).ContinueWith(t => {
			if (t.Exception != null) {
				Logger.Error("Main", t.Exception.InnerException);
			}
		});

		_secureMode = appStartArgs.SecureMode;
		// The session control is created before NetStart, so a command that arrives as soon as the
		// listener is up already finds it.
		_sessionControl = new SdSessionControl(_secureMode, this);

		// Fire-and-forget; unlike the config task above, it has no continuation.
		Task.Run(() => {
			RaServiceClient.Instance.Idle();
		});

		// The same unix file name is used for the listener path here, the non-Windows SdFiles
		// record and the write controller below.
		var unixFileName = SdFiles.NewUnixFileName();
		NetStart(Path.Combine(RaFolders.SdPath(), unixFileName));

		// On Windows only the opened port is published. Elsewhere a record with session id,
		// process id, secure mode and unix file name is stored instead.
		if (OperatingSystem.IsWindows()) {
			SdFiles.Instance.SetPort(OpenedPort);
		} else {
			var process = System.Diagnostics.Process.GetCurrentProcess();
			SdFiles.Instance.SetResult(SdFiles.ToDict(new SdFiles.MacData {
				SessionId = CommonOsObjects.App.CurrentSessionId,
				ProcessId = process.Id,
				SecureMode = _secureMode,
				UnixFileName = unixFileName
			}));
		}

		// The writer is built after NetStart because it needs OpenedPort.
		_dataWriter = SdOsObjects.NewSdWriteController(OpenedPort, unixFileName);
		// File system replies go out through this server's SendNetCommand with the handler's own
		// command names.
		_fileSystemRequestsHandler = new FileSystemAccessRequestsHandler((string c, byte[] d) => SendNetCommand(c, d));
		return true;
	}

	public void OnDisconnectRequest() {
		SendNetCommand("OUT-DISCONN-REQ");
	}

	/// <summary>
	/// Losing every net client is handled like a terminate command.
	/// </summary>
	protected override void OnNetClientsDisconnected() {
		OnTerminateRequest("OnNetClientsDisconnected");
	}

	/// <summary>
	/// Stops and disposes all objects
	/// </summary>
	public void Stop() {
		// Teardown order: stop the session and notify the view, then dispose the writer, stop the
		// net and clear this process's SdFiles entry. Shared OS objects and the service client go
		// next, and the log and config are stopped last so the termination notice is still
		// written. The first exception skips every later step and is only logged.
		try {
			OnTerminateRequest("Stop");
			_dataWriter?.Dispose();

			NetStop();
			SdFiles.Instance.Clear(Environment.ProcessId);

			_sessionControl?.Dispose();
			_fileSystemRequestsHandler.DisposeFileStreams();

			CommonOsObjects.Dispose();
			RaServiceClient.Dispose();

			Logger.Notice($"{RaConfigStatic.SdConsoleProcessName} terminated");

			AppLog.Instance.Stop();
			RaConfig.Dispose();
		} catch (Exception e) {
			Logger.Error(ClsName + ".Stop", e);
		}
	}

	/// <summary>
	/// Handles all incoming data coming via the net.
	/// </summary>
	/// <param name="sender">Object that initiated the function call.</param>
	/// <param name="e">Event handler arguments for net command event.</param>
	protected override void OnNetCommand(object sender, NetCommandEventArgs e) {
		// Command is the routing key; Data is the raw payload each branch decodes itself.
		var c = e.NetCommand.BinaryCommand.Command;
		var data = e.NetCommand.BinaryCommand.Data;

		// Exceptions from handlers that run inline are logged with the command name and not
		// rethrown; handlers started on new threads below run outside this try.
		try {
			switch (c) {
				case "IN-DISP-CFG-REQ":
					OnDisplayConfigRequest(data);
					break;

				case "IN-S-UNLCK-REQ":
					OnOsSessionIsUnlockedRequest(data);
					break;

				// The view is told before the session control starts or stops, in both cases with
				// the same payload order.
				case "IN-S-START":
					_eventsHandler.OnSessionStart();
					_sessionControl.Start(data);
					break;

				case "IN-S-STOP":
					_eventsHandler.OnSessionStop();
					_sessionControl.Stop(data);
					break;

				case "IN-APPLY-VDD-CFG":
					// Applying a VDD config runs on its own thread so this callback returns at
					// once; the reply is sent from that thread when it finishes.
					new Thread(() => OnApplyVddConfigRequest(data)).Start();
					break;

				case "IN-VDD-CFG-APPLIED":
					OnVddConfigApplied();
					break;

				case "IN-APPLY-MR":
					OnApplySavedMonitorResolutionsRequest(data);
					break;

				case "IN-S-CFG":
					_sessionControl.SetSessionConfig(data);
					break;

				case "IN-SET-CONN":
					SetConnectionsInfo(data);
					break;

				case "IN-KB-DATA":
					_sessionControl.OnKeyboardData(_encryption.Decrypt(data));
					break;

				case "IN-P-DATA":
					_sessionControl.OnMouseData(data);
					break;

				case "IN-CLIP":
					// ??= installs the paste-files callback only the first time a clipboard
					// command arrives and keeps any callback already set.
					ClipboardFiles.Instance.OnPasteRemoteFilesRequest ??= OnPasteRemoteFilesRequest;
					ClipboardDataHelper.OnRemoteClipboardData(RaClipboardData.FromBinary(data));
					break;

				case "IN-W-PWD":
					_sessionControl.PasteWindowsPassword(_encryption.Decrypt(data));
					break;

				case "IN-SW-KBD":
					SwitchKeyboard(data);
					break;

				case "IN-RST-MOD":
					OnResetModificationsRequest(data);
					break;

				case "IN-A-TERM":
					// Terminating on a separate thread lets this net callback return first.
					new Thread(() => OnTerminateRequest(c)).Start();
					break;

				default:
					// Any other command is ignored unless the file system accessor claims it;
					// claimed ones are each handled on a new thread.
					if (FileSystemAccessorCommands.OwnsCommand(c)) {
						new Thread(() => {
								_fileSystemRequestsHandler.OnNetCommand(c, data);
							})
							.Start();
					}

					break;
			}
		} catch (Exception exception) {
			Logger.Error(ClsName + ".OnNetCommand(" + c + ")", exception);
		}
	}

	/// <summary>
	/// Replies with the session's display config as a single string under the reply name taken from
	/// the request.
	/// </summary>
	private void OnDisplayConfigRequest(byte[] data) {
		var returnCommand = new ByteArrayExtractor(data).GetString(typeof(byte));
		var b = new ByteArrayBuilder();
		b.AppendString(_sessionControl.GetDisplayConfig(), typeof(int));
		SendNetCommand(returnCommand, b.Data());
	}

	/// <summary>
	/// Replies true when the current OS session is not locked.
	/// </summary>
	private void OnOsSessionIsUnlockedRequest(byte[] data) {
		var returnCommand = new ByteArrayExtractor(data).GetString(typeof(byte));
		var b = new ByteArrayBuilder();
		b.AppendBool(!CommonOsObjects.SysState.CurrentSessionIsLocked());
		SendNetCommand(returnCommand, b.Data());
	}

	/// <summary>
	/// Payload order: reply name, a bool passed through to ApplyVddConfig, then a screen config
	/// string; the reply is one bool with the result.
	/// </summary>
	private void OnApplyVddConfigRequest(byte[] data) {
		var b = new ByteArrayExtractor(data);
		var returnCommand = b.GetString(typeof(byte));
		var configApplied = _sessionControl.ApplyVddConfig(b.GetBool(), ScreenConfig.FromString(b.GetString(typeof(int))));
		var c = new ByteArrayBuilder();
		c.AppendBool(configApplied);
		SendNetCommand(returnCommand, c.Data());
	}

	private void OnVddConfigApplied() {
		_sessionControl.OnVddConfigApplied();
	}

	/// <summary>
	/// Payload: reply name, then a screen config string; the reply is one bool saying whether the
	/// saved resolutions were applied.
	/// </summary>
	private void OnApplySavedMonitorResolutionsRequest(byte[] data) {
		var b = new ByteArrayExtractor(data);
		var returnCommand = b.GetString(typeof(byte));
		var c = new ByteArrayBuilder();
		c.AppendBool(_sessionControl.ApplySavedMonitorResolutions(ScreenConfig.FromString(b.GetString(typeof(int)))));
		SendNetCommand(returnCommand, c.Data());
	}

	private void SetConnectionsInfo(byte[] data) {
		var connectionInfo = new ByteArrayExtractor(data).GetString(typeof(int));
		_eventsHandler.SetConnectionsInfo(connectionInfo);
	}

	/// <summary>
	/// An empty or null layout is ignored. Otherwise a keyboard events object is created for this
	/// one switch and terminated right after.
	/// </summary>
	private void SwitchKeyboard(byte[] data) {
		var layout = new ByteArrayExtractor(data).GetString(typeof(byte));
		if (String.IsNullOrEmpty(layout)) {
			return;
		}
		var keyboardEvents = CommonRaOsObjects.NewIncomingKeyboardEvents();
		keyboardEvents.SwitchKeyboard(layout);
		keyboardEvents.Terminate();
	}

	/// <summary>
	/// False before Start has created the writer; otherwise it asks the writer for that monitor.
	/// </summary>
	public bool ScreenDataWasRead(int monitorIndex) {
		return _dataWriter != null && _dataWriter.ScreenDataWasRead(monitorIndex);
	}

	/// <summary>
	/// Screen data is dropped while the writer is not yet created.
	/// </summary>
	public void SendScreenData(int monitorIndex, byte[] screenData, int screenDataLength) {
		_dataWriter?.Write(monitorIndex, screenData, screenDataLength);
	}

	public void ClearScreenData(int monitorIndex) {
		_dataWriter?.Clear(monitorIndex);
	}

	/// <summary>
	/// Sends the idle mode as its enum name; any failure is logged and never reaches the caller.
	/// </summary>
	public void IdleModeChanged(IdleMode idleMode) {
		try {
			var data = new ByteArrayBuilder();
			data.AppendString(idleMode.ToString(), typeof(byte));
			SendNetCommand("OUT-IDLE-CHG", data.Data());
		} catch (Exception e) {
			Logger.Error(ClsName + ".IdleModeChanged", e);
		}
	}

	public void OnBlackScreenIssue() {
		SendNetCommand("OUT-BS-ISSUE");
	}

	public void OnCreateSnapshotCancelled() {
		SendNetCommand("OUT-S-CANCEL");
	}

	public void SendRestartSessionRequest() {
		SendNetCommand("OUT-RST-S-REQ");
	}

	public void SendToggleControlEnabledRequest() {
		SendNetCommand("OUT-TGGL-CE-REQ");
	}

	/// <summary>
	/// Local clipboard data is forwarded only while a session is started; drag-dropped files below
	/// are sent without this check.
	/// </summary>
	public void OnLocalClipboardData(RaClipboardData data) {
		if (!CheckSessionStarted()) {
			return;
		}

		SendNetCommand("OUT-CLIP", data.ToBinary());
	}

	public void OnDragDropFiles(string draggedFiles) {
		var buffer = new ByteArrayBuilder();
		buffer.AppendString(draggedFiles, typeof(int));
		SendNetCommand("OUT-DD-FILES", buffer.Data());
	}

	/// <summary>Handles remote clipboard files send request</summary>
	/// <param name="isServerSource">Should be true for collecting files from console</param>
	/// <param name="sourceId">Server or client endpoint id</param>
	/// <param name="sourceFiles">Source files list</param>
	/// <param name="dstDirectory">Destination local directory for downloading files</param>
	private void OnPasteRemoteFilesRequest(bool isServerSource, string sourceId, string sourceFiles, string dstDirectory) {
		// Turns the clipboard file list into a download request for dstDirectory and sends it
		// along with the source id. A null request means there is nothing to send.
		var r = FileTransfer.FileSystemItemsRequest.FromFilesList(ClipboardFiles.Instance.DeserializeFiles(sourceFiles), dstDirectory);
		if (r == null) {
			return;
		}

		r.Type = FileTransfer.FileSystemItemsRequest.RequestType.Download;
		var buffer = new ByteArrayBuilder();
		buffer.AppendString(sourceId, typeof(byte));
		buffer.AppendString(r.ToString(), typeof(int));
		SendNetCommand("OUT_FT_SEND_REQ", buffer.Data());
	}

	/// <summary>
	/// The confirmation is sent with no payload, after the reset has returned, under the name taken
	/// from the request.
	/// </summary>
	private void OnResetModificationsRequest(byte[] data) {
		var confirmCommand = new ByteArrayExtractor(data).GetString(typeof(byte));
		_sessionControl.ResetModifications();
		SendNetCommand(confirmCommand);
	}

	private bool CheckSessionStarted() {
		return _sessionControl != null && _sessionControl.Started;
	}

	public void OnOsEndSession() {
		_sessionControl?.OnOsEndSession();
	}

	/// <summary>
	/// Reached from Stop, from the loss of all clients and from the terminate command, so it can
	/// run more than once in one process. It stops the session with null data, then tells the view
	/// to terminate.
	/// </summary>
	private void OnTerminateRequest(string context) {
		Logger.Notice($"{ClsName}.OnTerminateRequest({context})");
		_sessionControl?.Stop(null);
		_eventsHandler.OnTerminateCommand();
	}
}
