using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreServices
{
    /// <summary>
    /// Apple Event Manager calls. Descriptors are passed as pointers to caller-allocated AEDesc
    /// buffers; the calls return OSErr/OSStatus, 0 on success.
    /// </summary>
    public class AppleEvents
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct ProcessSerialNumber
        {
            public uint HighInt;
            public uint LowInt;
        }

        public enum AESendMode : int
        {
            Zero = 0
        }

        [DllImport(Constants.CoreServicesLibrary, EntryPoint = "AECreateDesc")]
        public static extern short AECreateDesc(int typeCode, nint dataPtr, long dataSize, nint result);

        [DllImport(Constants.CoreServicesLibrary, EntryPoint = "AECreateAppleEvent")]
        public static extern short AECreateAppleEvent(int eventClass, int eventId, nint target, short returnId, int transactionId, nint result);

        [DllImport(Constants.CoreServicesLibrary, EntryPoint = "AESendMessage")]
        public static extern int AESendMessage(nint appleEvent, nint reply, AESendMode sendMode, long timeOutInTicks);

        [DllImport(Constants.CoreServicesLibrary, EntryPoint = "AEDisposeDesc")]
        public static extern short AEDisposeDesc(nint desc);
    }
}
