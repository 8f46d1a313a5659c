/*
 * Declares server callbacks for restarting or ensuring the application in a session, declined
 * connections, and macOS disconnect handling.
 */
namespace JaldaNo.Server
{
    public interface IServerUaEventsHandler
    {
        void RestartApplication(bool onSecureDesktop, int dstSessionId);

        void EnsureApplicationStart(bool onSecureDesktop, int dstSessionId);

        void OnIncomingConnectionDeclined();

        void ProcessDisconnectModeMacOs();
    }
}
