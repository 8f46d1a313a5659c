/*
 * Origin then Size, 32 bytes in sequence, matching the native rectangle layout for by-value
 * marshalling.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics
{
	[StructLayout(LayoutKind.Sequential)]
	public struct CGRect
	{
		public CGPoint Origin;
		public CGSize Size;
	}
}
