namespace GalroLio.Common
{
    public class AppState
    {
        /// <summary>
        /// Whether the app runs in the session.
        /// </summary>
        public static bool AppIsRunning(int sessionId) => CommonRaOsObjects.RaApp.FindAppProcess(sessionId) != 0;
    }
}
