using System.Runtime.InteropServices;
using System.Reflection;
#pragma warning disable CS0618

namespace GalroLio.MacOsApi.LibC;

/// <summary>
/// Binds the C signal function so managed code can install handlers for process signals.
/// </summary>
public class Signal
{
    [Obfuscation]
    public enum Value
    {
        SIGINT = 2,
        /// <summary>
        /// SIGKILL cannot be caught or ignored, so installing a handler for it has no effect.
        /// </summary>
        SIGKILL = 9,
        SIGTERM = 15,
    }

    [global::System.Runtime.InteropServices.DllImportAttribute("libc", EntryPoint="signal")]
    public static extern void signal(Value signal, Signal.Handler handler);

    public delegate void Handler(int signal);
}
