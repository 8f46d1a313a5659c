/*
 * Names the option bits for enumerating volumes. Bit 0 has no member and no member is zero, so 0
 * means no options.
 */
using System;

namespace GalroLio.MacOsApi.AppKit
{
    [Flags]
    public enum NSVolumeEnumerationOptions : ulong
    {
        SkipHiddenVolumes = 1UL << 1,
        ProduceFileReferenceURLs = 1UL << 2
    }
}
