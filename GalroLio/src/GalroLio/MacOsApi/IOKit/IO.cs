using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.IOKit
{
    /// <summary>
    /// IOKit return codes, power messages and the system power calls.
    /// </summary>
    public class IO
    {
        public enum IOReturn : uint
        {
            Success = 0
        }

        /// <summary>
        /// Values from IOMessage.h.
        /// </summary>
        public enum IOKitCommonMessage : uint
        {
            kIOMessageCanSystemSleep = 0xE0000270,
            kIOMessageSystemWillSleep = 0xE0000280,
            kIOMessageSystemHasPoweredOn = 0xE0000300
        }

        public static IOReturn ToIOReturn(int value) => (IOReturn)unchecked((uint)value);

        public static IOKitCommonMessage ToIOKitCommonMessage(uint value) => (IOKitCommonMessage)value;

        /// <summary>
        /// Called on the run loop that holds the notification port's source.
        /// </summary>
        public delegate void IOServiceInterestCallback(nint refCon, uint service, uint messageType, nint messageArgument);

        /// <summary>
        /// date is a CFDate, id may be zero, type is a CFString such as "wake".
        /// </summary>
        [DllImport(Constants.IOKitLibrary, EntryPoint = "IOPMSchedulePowerEvent")]
        public static extern int IOPMSchedulePowerEvent(nint date, nint id, nint type);

        /// <summary>
        /// Returns the root power domain connection, or 0 on failure. notifier points to an
        /// io_object_t that receives the notifier.
        /// </summary>
        [DllImport(Constants.IOKitLibrary, EntryPoint = "IORegisterForSystemPower")]
        public static extern uint IORegisterForSystemPower(nint refCon, out nint notifyPort, IOServiceInterestCallback callback, nint notifier);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IONotificationPortGetRunLoopSource")]
        public static extern nint IONotificationPortGetRunLoopSource(nint notifyPort);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IOAllowPowerChange")]
        public static extern int IOAllowPowerChange(uint kernelPort, long notificationId);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IOCancelPowerChange")]
        public static extern int IOCancelPowerChange(uint kernelPort, long notificationId);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IODeregisterForSystemPower")]
        public static extern int IODeregisterForSystemPower(nint notifier);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IOServiceClose")]
        public static extern int IOServiceClose(uint connect);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IONotificationPortDestroy")]
        public static extern void IONotificationPortDestroy(nint notifyPort);
    }
}
