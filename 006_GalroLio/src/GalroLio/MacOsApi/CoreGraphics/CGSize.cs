/*
 * Width then Height as doubles, laid out in sequence for native interop.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics
{
	[StructLayout(LayoutKind.Sequential)]
	public struct CGSize
	{
		public double Width;
		public double Height;
	}
}
