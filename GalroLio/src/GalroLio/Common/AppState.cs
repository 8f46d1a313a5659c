namespace GalroLio.Common
{
    public partial class AppState
    {
        public static AppState Instance { get; } = new AppState();

        /// <summary>
        /// The app's desktop is the secure one (UAC prompt, lock screen): its windows can't be used.
        /// </summary>
        public bool OnSecureDesktop { get; set; }

        /// <summary>
        /// The app closes because an installer replaces it.
        /// </summary>
        public bool AppShutdownInInstallationContextInProgress { get; set; }

        /// <summary>
        /// Whether the app runs in the session.
        /// </summary>
        public static bool AppIsRunning(int sessionId) => CommonRaOsObjects.RaApp.FindAppProcess(sessionId) != 0;
    }
}
