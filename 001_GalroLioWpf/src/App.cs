using System;
using System.Windows;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Controls;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The UI's start (Windows): the start parameters from the command line (an invitation link or
    /// id, "/server:id /rsakey:key /access:args", or a record file); the sync folder, the app's own
    /// log and the settings, as the service and the session helper start; then the main window,
    /// DialogWindow with its main control and ConnectionControlVM, until it closes.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            StartWithParameter.InitFromCommandLine(args);
            CommonOsObjects.Sync.Config(RaFolders.SyncPath());
            RaLoggerConfig.InitAppLog(false);
            RaConfig.Instance.Idle();
            new App().Run(new DialogWindow { UserControl = new ConnectionControl() });
        }
    }
}
