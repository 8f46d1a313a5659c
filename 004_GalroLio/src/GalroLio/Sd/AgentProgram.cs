namespace GalroLio.Sd;

/// <summary>
/// The macOS agent's start (launchd runs it in each user session); the WPF App.Main is the Windows one.
/// </summary>
public static class AgentProgram {
	public static int Main(string[] args) {
		return EntryPointImplementation.EntryPoint(args);
	}
}
