/*
 * Packs bitmap layout options into one uint. A CGImageAlphaInfo value goes in the low five bits
 * and a byte order in bits 12 to 14. For example, PremultipliedFirst (2) OR Order32Little (0x2000)
 * gives 0x2002.
 */
using System;

namespace GalroLio.MacOsApi.CoreGraphics
{
	[Flags]
	public enum CGBitmapInfo : uint
	{
		AlphaInfoMask = 0x1F,
		FloatComponents = (1 << 8),
		ByteOrderMask = 0x7000,
		OrderDefault = 0 << 12,
		Order16Little = 1 << 12,
		Order32Little = 2 << 12,
		Order16Big = 3 << 12,
		Order32Big = 4 << 12,
		/// <summary>
		/// FloatInfoMask 0xF00 covers FloatComponents 0x100.
		/// </summary>
		FloatInfoMask = 0xF00,
	}
}
