/*
 * Window list filter bits combined with OR. OptionAll is zero, so HasFlag(OptionAll) is true for
 * every value; test other bits with bitwise AND instead.
 */
using System;

namespace GalroLio.MacOsApi.CoreGraphics
{
    [Flags]
    public enum CGWindowListOption : uint
	{
		OptionAll = 0,
		OnScreenOnly		= 1 << 0,
		OnScreenAboveWindow	= 1 << 1,
		OnScreenBelowWindow	= 1 << 2,
		OptionIncludingWindow = 1 << 3,
		ExcludeDesktopElements = 1 << 4
	}
}
