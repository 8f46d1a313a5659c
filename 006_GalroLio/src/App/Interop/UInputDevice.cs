using System;
using System.Runtime.InteropServices;
using System.Text;

using App.SystemEvents;

namespace App.Interop
{
    /// <summary>
    /// Owns a uinput file descriptor. Dispose destroys the device only if creation succeeded, and
    /// closes the handle if it was opened.
    /// </summary>
    public class UInputDevice : IDisposable
    {
        private const string Tag = "UInput";

        /// <summary>
        /// The open flags and ioctl request codes are the raw numeric values passed to the native
        /// calls.
        /// </summary>
        private const int OpenFlagsWriteOnlyNonBlocking = 5;
        private const ushort BusUsb = 3;
        private const uint UiDevSetup = 2153534723;
        private const uint UiDevCreate = 536892673;
        private const uint UiDevDestroy = 536892674;

        private readonly int _handle;
        private readonly bool _created;

        public UInputDevice()
        {
            string nf = $"{Tag}.Ctor";
            try
            {
                _handle = UInputNative.Open(@"/dev/uinput", OpenFlagsWriteOnlyNonBlocking);
                // On any early return, _created stays false, so Dispose skips the destroy step but
                // still closes a valid handle.
                if (_handle == -1)
                {
                    ErrorLogger.Error(nf, $"open error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
                    return;
                }

                var setup = new UInputNative.UInputSetup
                {
                    Id = new()
                    {
                        BusType = BusUsb,
                        Vendor = 1,
                        Product = 1,
                        Version = 1
                    },
                    Name = Encoding.ASCII.GetBytes("sylerio input device")
                };

                using var output = new NativeBuffer(Marshal.SizeOf(setup));
                Marshal.StructureToPtr(setup, output.Pointer, false);
                // Setup must come before the create ioctl, because the device takes its id and
                // name from this struct.
                if (UInputNative.Ioctl(_handle, UiDevSetup, output.Pointer) != 0)
                {
                    ErrorLogger.Error(nf, $"ioctl_devSetup error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
                    return;
                }

                Console.WriteLine(@"Device setup completed");

                if (UInputNative.Ioctl(_handle, UiDevCreate) != 0)
                {
                    ErrorLogger.Warning(nf, $"ioctl_devCreate error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
                    return;
                }

                _created = true;

                Console.WriteLine("Device created");
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
            }
        }

        private void WriteEvent(ushort type, ushort code, int value)
        {
            var ie = new UInputNative.UInputEvent
            {
                Type = type,
                Code = code,
                Value = value
            };

            using var output = new NativeBuffer(Marshal.SizeOf(ie));
            Marshal.StructureToPtr(ie, output.Pointer, false);
            // The write's return value is ignored, so a short or failed write goes unreported.
            UInputNative.Write(_handle, output.Pointer, (ulong)output.Data.Length);
        }

        public void Dispose()
        {
            string nf = $"{Tag}.{nameof(Dispose)}";

            if (_created)
            {
                try
                {
                    if (UInputNative.Ioctl(_handle, UiDevDestroy) != 0)
                    {
                        ErrorLogger.Warning(nf, $"ioctl_devDestroy error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
                    }
                    else
                    {
                        Console.WriteLine(@"Device destroyed");
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.Warning($"{nf}.1", ex);
                }
            }

            try
            {
                // A failed open leaves -1 here, and the handle is not closed.
                if (_handle >= 0)
                {
                    if (UInputNative.Close(_handle) != 0)
                    {
                        ErrorLogger.Warning(nf, $"close error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
                    }
                    else
                    {
                        Console.WriteLine(@"handle closed");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Warning($"{nf}.2", ex);
            }
        }
    }
}
