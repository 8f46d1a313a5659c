namespace Abstractions
{
    using System;
    using GalroLio.Common;
    using global::A;

    internal static class ServiceHost2
    {
        private static IRunnable service;

        private static void Main()
        {
            // The handler is attached before the host is created so that startup failures are
            // logged too.
            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
            service = PlatformFactory.CreateServiceHost();
            service.Execute();
        }

        private static void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogException(e.ExceptionObject);
            // Flushes the log so the entry is written before the process ends.
            LogManager.Instance().Flush();
        }

        private static void LogException(object o)
        {
            try
            {
                var exception = o as Exception;
                if (exception == null)
                {
                    // Non-Exception throw objects are wrapped so they can be logged the same way.
                    exception = new Exception(o.ToString());
                }

                Log.Trace(RaConfigStatic.ServiceProcessName + " Unhandled application exception", exception);
            }
            catch
            {
                // ignored
            }
        }
    }
}
