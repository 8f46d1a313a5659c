/*
 * Maps CoreFoundation string encoding identifiers onto a uint enum for native calls. Some names
 * share a value: Unicode and UTF16 are both 0x0100, so they convert to the same number and
 * ToString may return either name.
 */
namespace GalroLio.MacOsApi.CoreFoundation
{
    public enum CFStringEncoding : uint
    {
        /// <summary>
        /// MacRoman is zero, so default(CFStringEncoding) selects it.
        /// </summary>
        MacRoman        = 0,
        WindowsLatin1   = 0x0500,
        ISOLatin1       = 0x0201,
        NextStepLatin   = 0x0B01,
        ASCII           = 0x0600,		
        Unicode         = 0x0100,
        UTF8            = 0x08000100,	
        NonLossyASCII   = 0x0BFF,
        UTF16		    = 0x0100,
        UTF16BE         = 0x10000100,
        UTF16LE         = 0x14000100,
        UTF32           = 0x0c000100,
        UTF32BE             = 0x18000100,
        UTF32LE             = 0x1c000100,
    }
}
