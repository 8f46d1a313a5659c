// The service manager's part, for a machine without one: on Linux the service's own Main takes the
// macOS branch, whose run loop is CoreFoundation's. This creates the service's ServiceAppControl,
// calls OnStart, waits, and calls OnStop on Ctrl+C or SIGTERM.
using System.Runtime.InteropServices;
using JaldaNo;

var stopRequested = new ManualResetEventSlim(false);
Console.CancelKeyPress += (s, e) =>
{
    e.Cancel = true;
    stopRequested.Set();
};
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
{
    context.Cancel = true;
    stopRequested.Set();
});

var service = new ServiceAppControl();
service.OnStart(args);
Console.WriteLine("Service started; Ctrl+C or SIGTERM stops it.");
stopRequested.Wait();
service.OnStop();
