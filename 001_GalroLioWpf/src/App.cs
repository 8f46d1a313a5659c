using System;
using System.Windows;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The UI's start (Windows): the application runs its main window, DialogWindow, until it
    /// closes.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new DialogWindow());
        }
    }
}
