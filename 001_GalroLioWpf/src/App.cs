using System;
using System.Windows;
using GalroLio.Common;
using GalroLio.Wpf.Controls;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The UI's start (Windows): the start parameters from the command line (an invitation link or
    /// id, "/server:id /rsakey:key /access:args", or a record file), then the main window,
    /// DialogWindow with its main control and ConnectionControlVM, until it closes.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            StartWithParameter.InitFromCommandLine(args);
            new App().Run(new DialogWindow { UserControl = new ConnectionControl() });
        }
    }
}
