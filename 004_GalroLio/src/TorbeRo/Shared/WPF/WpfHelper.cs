#region Using directives

using System;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#endregion

namespace TorbeRo.Shared.WPF {
	[SupportedOSPlatform("windows")]
	public class WpfHelper {
		/// <summary>
		/// Wraps the GDI bitmap handle in a WPF image source so a System.Drawing bitmap can be
		/// bound to WPF image controls.
		/// </summary>
		public static ImageSource BitmapToImageSource(Bitmap bitmap) {
			return (Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()));
		}
	}
}
