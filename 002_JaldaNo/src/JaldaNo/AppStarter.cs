/*
 * Starts the app in a given user session, either fresh or as a restart. Restart closes running app
 * processes, turns autostart off while it calls ConditionalStart, then turns it back on.
 * ConditionalStart refuses session 0 or an app that is already running, builds the argument string
 * with EvalCommandLine and hands it to Start, which picks the Windows or Mac launcher. Each path
 * returns the started process id, or 0 when nothing was started or an exception was logged.
 */
using GalroLio.Common;

namespace JaldaNo;

public class AppStarter
{
    private const string ClsName = "AppStarter";

    public int Restart(bool onSecureDesktop, int dstSessionId)
    {
        int startedPid = 0;

        try
        {
            var appProcessIdentifier = CommonRaOsObjects.RaApp.FindAppProcess(0);
            Logger.Notice($"{ClsName}.Restart called for process {appProcessIdentifier}, onSecureDesktop={onSecureDesktop}, sessionId={dstSessionId}");

            // Runs before ConditionalStart, which starts nothing while AppState reports the app
            // running in the target session.
            CommonRaOsObjects.RaApp.CloseAppProcesses(0, true);

            // disable the autostart option for a while to avoid additional attempts of the app start
            var autoStart = false;
            // Only an autostart that was set is switched off, so the restore below never turns on
            // an option that was off.
            if (RaAutoStart.Instance.IsSet())
            {
                autoStart = true;
                RaAutoStart.Instance.Update(false);
            }

            startedPid = ConditionalStart(onSecureDesktop, dstSessionId);

            // restore the autostart value
            if (autoStart)
            {
                RaAutoStart.Instance.Update(true);
            }
        }
        catch (Exception exception)
        {
            Logger.Error($"{ClsName}.Restart", exception);
        }

        return startedPid;
    }

    public int ConditionalStart(bool onSecureDesktop, int dstSessionId, bool commandLineAccessCase = false,
        SysCmdApplication sysCmdApplication = SysCmdApplication.SysCmdNone)
    {
        var fn = $"{ClsName}.{nameof(ConditionalStart)}";
        Logger.Notice($"{fn}: onSecureDesktop={onSecureDesktop}, sessionId={dstSessionId}, commandLineAccess={commandLineAccessCase}");

        // Session 0 is treated as missing, so no start is attempted and 0 is returned.
        if (dstSessionId == 0)
        {
            Logger.Error(fn + ", missing sessionId");
            return 0;
        }

        // application start is required only if it is not already running
        if (AppState.AppIsRunning(dstSessionId))
        {
            Logger.Notice(fn + ", app is already started");
            return 0;
        }

        try
        {
            Logger.Notice($"{fn}, app start required");
            var cmdLine = EvalCommandLine(onSecureDesktop, commandLineAccessCase, sysCmdApplication);

            var pid = Start(cmdLine, onSecureDesktop, dstSessionId);
            return pid;
        }
        catch (Exception exception)
        {
            Logger.Error(fn, exception);
            return 0;
        }
    }

    private string EvalCommandLine(bool onSecureDesktop, bool commandLineAccessCase,
        SysCmdApplication sysCmdApplication)
    {
        // Each part carries a leading space; for example, onSecureDesktop true with no
        // command-line access gives " auto secure".
        var cmdLine = " auto";

        if (onSecureDesktop)
        {
            cmdLine += " secure";
        }

        if (commandLineAccessCase)
        {
            cmdLine += " " + SysCmdApplicationInfo.GetCommandLineArg(sysCmdApplication);
        }

        return cmdLine;
    }

    public static int Start(string cmdLine, bool onSecureDesktop, int sessionId)
    {
        if (System.OperatingSystem.IsWindows())
        {
            return WinAppStarter.Start(cmdLine, onSecureDesktop, sessionId);
        }
        else
        {
            return MacAppStarter.Start(cmdLine, onSecureDesktop, sessionId);
        }
    }
}
