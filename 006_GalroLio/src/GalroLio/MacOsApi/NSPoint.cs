/*
 * Same two-double layout as CGPoint but a separate type, so converting between them means copying
 * X and Y.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi
{
	[StructLayout(LayoutKind.Sequential)]
    public struct NSPoint
	{
		public double X;
		public double Y;
	}
}
