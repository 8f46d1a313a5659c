using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GalroLio.Sd;

/// <summary>
/// The start shared by the WPF App.Main (Windows) and the agent's Main (macOS): starts AppControl on
/// the arguments (run &lt;secure&gt;), keeps the process until the host's IN-A-TERM (or the OS's
/// SIGTERM/SIGINT) ends it, then stops it. Bad arguments end it at once with 1. On Windows the WPF
/// App runs meanwhile and tells AppControl of the end of the Windows session.
/// </summary>
public static class EntryPointImplementation {
	public static int EntryPoint(string[] args) {
		var handler = new AppControlEventsHandler();
		var appControl = new AppControl(handler);
		if (!appControl.Start(args)) {
			Console.Error.WriteLine("usage: run <secure: true|false>");
			return 1;
		}

#if WINDOWS
		var app = new App();
		app.InitializeComponent();
		handler.Terminated = () => app.Dispatcher.BeginInvoke(new Action(app.Shutdown));
		app.SessionEnding += (sender, e) => appControl.OnOsEndSession();
		if (!handler.TerminateRequested) {
			app.Run();
		}
#else
		using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
		using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
		handler.WaitForTerminate();

		void OnSignal(PosixSignalContext context) {
			context.Cancel = true;
			handler.OnTerminateCommand();
		}
#endif

		appControl.Stop();
		return 0;
	}

	/// <summary>
	/// The session view: keeps the connections' text and ends the process's wait on terminate.
	/// </summary>
	private class AppControlEventsHandler : IAppControlEventsHandler {
		private readonly ManualResetEventSlim _terminate = new(false);

		public Action Terminated;

		public bool TerminateRequested => _terminate.IsSet;

		public string ConnectionsInfo { get; private set; }

		public void OnSessionStart() {
			Logger.Notice("Session start");
		}

		public void OnSessionStop() {
			Logger.Notice("Session stop");
		}

		public void SetConnectionsInfo(string connectionsInfo) {
			ConnectionsInfo = connectionsInfo;
			Logger.Notice("Connections: " + connectionsInfo);
		}

		public void OnTerminateCommand() {
			_terminate.Set();
			Terminated?.Invoke();
		}

		public void WaitForTerminate() => _terminate.Wait();
	}
}
