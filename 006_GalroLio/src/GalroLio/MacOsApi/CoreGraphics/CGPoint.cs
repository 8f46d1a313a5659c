/*
 * Sequential pair of doubles, 16 bytes, so it can pass by value to native calls that use 64-bit
 * coordinates.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics
{
	[StructLayout(LayoutKind.Sequential)]
    public struct CGPoint
	{
		public double X;
		public double Y;
	}
}
