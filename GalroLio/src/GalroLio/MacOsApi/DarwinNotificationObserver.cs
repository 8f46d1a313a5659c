using System;
using System.Runtime.InteropServices;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Observes one Darwin notification (notify(3)) by name: notify posts a message to a mach port
    /// whose run loop source sits on the main run loop, so the callback runs while that loop runs.
    /// </summary>
    public class DarwinNotificationObserver
    {
        public delegate void Callback(string name);

        /// <summary>
        /// Returns NOTIFY_STATUS_OK (0) on success; flags 0 lets notify create a new port.
        /// </summary>
        [DllImport(Constants.LIBC, EntryPoint = "notify_register_mach_port", CharSet = CharSet.Ansi)]
        public static extern uint notify_register_mach_port(string name, out uint notifyPort, int flags, out int token);

        [DllImport(Constants.LIBC, EntryPoint = "notify_cancel")]
        public static extern uint notify_cancel(int token);

        private string _name;
        private Callback _callback;

        /// <summary>
        /// Held in a field so it stays alive while the mach port can still call it.
        /// </summary>
        private CFMachPort.CFMachPortCallBack _portCallback;

        private int _token;
        private bool _registered;
        private nint _machPort;
        private nint _runLoopSource;

        /// <summary>
        /// Throws when a step fails; Unregister releases what was created.
        /// </summary>
        public void Register(string name, Callback callback)
        {
            _name = name;
            _callback = callback;
            _portCallback = OnPortMessage;

            uint status = notify_register_mach_port(name, out uint port, 0, out _token);
            ObjHelper.CheckCondition(status == 0, $"notify_register_mach_port({name}) error {status}");
            _registered = true;

            bool shouldFreeInfo = false;
            _machPort = CFMachPort.CFMachPortCreateWithPort(CFObject.CFAllocatorDefault, port, _portCallback, IntPtr.Zero, ref shouldFreeInfo);
            ObjHelper.CheckReference(_machPort, "CFMachPortCreateWithPort failed");

            _runLoopSource = CFMachPort.CFMachPortCreateRunLoopSource(CFObject.CFAllocatorDefault, _machPort, 0);
            ObjHelper.CheckReference(_runLoopSource, "CFMachPortCreateRunLoopSource failed");

            IntPtr mode = CFStringHelper.CreateCfStringAscii(CFRunLoop.CFRunLoopDefaultMode);
            try
            {
                CFRunLoop.CFRunLoopAddSource(CFRunLoop.CFRunLoopGetMain(), _runLoopSource, mode);
            }
            finally
            {
                ObjHelper.Release(mode);
            }
        }

        private void OnPortMessage(nint machPortRef, nint msgHeaderRef, long msgSize, nint infoRef)
        {
            _callback?.Invoke(_name);
        }

        public void Unregister()
        {
            if (_runLoopSource != IntPtr.Zero)
            {
                IntPtr mode = CFStringHelper.CreateCfStringAscii(CFRunLoop.CFRunLoopDefaultMode);
                CFRunLoop.CFRunLoopRemoveSource(CFRunLoop.CFRunLoopGetMain(), _runLoopSource, mode);
                ObjHelper.Release(mode, _runLoopSource);
                _runLoopSource = IntPtr.Zero;
            }

            ObjHelper.Release(_machPort);
            _machPort = IntPtr.Zero;

            if (_registered)
            {
                notify_cancel(_token);
                _registered = false;
            }

            _callback = null;
        }
    }
}
