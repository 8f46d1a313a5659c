using System.Runtime.InteropServices;
using System.Reflection;
#pragma warning disable CS0618

namespace App.Interop;

/// <summary>
/// Binds the C signal function so managed code can install handlers for process signals.
/// </summary>
public class SignalNative
{
    [Obfuscation]
    public enum Value
    {
        SigInt = 2,
        /// <summary>
        /// SigKill cannot be caught or ignored, so installing a handler for it has no effect.
        /// </summary>
        SigKill = 9,
        SigTerm = 15,
    }

    [global::System.Runtime.InteropServices.DllImportAttribute("libc", EntryPoint="signal")]
    public static extern void Signal(Value signal, SignalNative.SignalHandler handler);

    public delegate void SignalHandler(int signal);
}
