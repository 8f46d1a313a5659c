/*
 * Service entry point: hooks the app-domain unhandled-exception event before the service app is
 * created and started, so failures during startup are logged too.
 */
using GalroLio.Common;
using GalroLio.Log;
using System;

namespace JaldaNo
{
    static class Program
    {
        private static IServiceApp _serviceApp;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            _serviceApp = ServiceOsObjects.NewServiceApp();

            _serviceApp.Start();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            OnUnhandledException(e.ExceptionObject);
            // The app log is stopped only after the error has been handed to the logger.
            AppLog.Instance.Stop();
        }

        private static void OnUnhandledException(object exceptionObject)
        {
            try
            {
                // Non-Exception objects are wrapped in an Exception built from their text, so
                // Logger.Error always gets an Exception; the empty catch keeps a logging failure
                // from escaping the handler.
                var ex = exceptionObject as Exception ?? new Exception(exceptionObject.ToString());
                Logger.Error($"{RaConfigStatic.ServiceProcessName} Unhandled application exception", ex);
            }
            catch { }
        }
    }
}
