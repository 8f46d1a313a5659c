/*
 * Bit flags describing a display reconfiguration, tested with bitwise AND.
 */
using System;

namespace GalroLio.MacOsApi.CoreGraphics
{
    [Flags]
    public enum CGDisplayChangeSummaryFlags : uint
    {
		Zero = 0,
		BeginConfigurationFlag = 1 << 0,
		MovedFlag = 1 << 1,
		SetMainFlag = 1 << 2,
		SetModeFlag = 1 << 3,
		AddFlag	 = 1 << 4,
		RemoveFlag = 1 << 5,
		EnabledFlag = 1 << 6,
		DisabledFlag = 1 << 7,
		MirrorFlag = 1 << 8,
        /// <summary>
        /// UnMirrorFlag includes AddFlag's bit, so its value is 0x210. HasFlag(UnMirrorFlag) is
        /// true only when bits 9 and 4 are both set.
        /// </summary>
        UnMirrorFlag = (1 << 9) | AddFlag,
        DesktopShapeChangedFlag = 1 << 10
    }
}
