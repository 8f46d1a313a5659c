using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;
// https://developer.apple.com/documentation/corefoundation/cfstring

public class CFString
{
    // PROTOTYPE: CFStringRef CFStringCreateWithCString(CFAllocatorRef alloc, const char *cStr, CFStringEncoding encoding);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCString")]
    public static extern nint CFStringCreateWithCString(nint allocatorRef, string sourceString, CFStringEncoding encoding);

    // PROTOTYPE: CFStringRef CFStringCreateWithBytes(CFAllocatorRef alloc, const UInt8 *bytes, CFIndex numBytes, CFStringEncoding encoding, Boolean isExternalRepresentation);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithBytes")]
    public static extern nint CFStringCreateWithBytes(nint allocatorRef, nint buffer, long bufferLength, CFStringEncoding encoding, bool isExternalRepresentation);

    //PROTOTYPE :CFIndex CFStringGetLength(CFStringRef theString);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetLength")]
    public static extern long CFStringGetLength(nint cfStringRef);

    //PROTOTYPE: CFIndex CFStringGetMaximumSizeForEncoding(CFIndex length, CFStringEncoding encoding);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetMaximumSizeForEncoding")]
    public static extern long CFStringGetMaximumSizeForEncoding(long length, CFStringEncoding encoding);

    //PROTOTYE Boolean CFStringGetCString(CFStringRef theString, char *buffer, CFIndex bufferSize, CFStringEncoding encoding);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCString")]
    public static extern bool CFStringGetCString(nint cfStringRef, byte[] returnedBuffer, long bufferSize, CFStringEncoding encoding);

    //PROTOTYPE: const char * CFStringGetCStringPtr(CFStringRef theString, CFStringEncoding encoding);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCStringPtr")]
    public static extern nint CFStringGetCStringPtr(nint cfStringRef, CFStringEncoding encoding);
}
