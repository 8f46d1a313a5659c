/*
 * Converts between System.Drawing, WinForms and WPF types: GDI bitmaps and icons become WPF image
 * sources, and WPF points and windows become WinForms points and owner handles. It also runs
 * actions on the UI dispatcher and climbs the element tree to find an ancestor of a given type.
 * The members keep no shared state.
 */
#region Using directives

using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

#endregion

namespace TorbeRo.Shared {
	[SupportedOSPlatform("windows")]
	public static class WpfHelper {
		public static ImageSource BitmapToImageSource(this Bitmap bitmap) {
			// GetHbitmap creates a GDI handle that the finally block frees, so no handle leaks
			// even when the conversion throws.
			IntPtr hBitmap = bitmap.GetHbitmap();
			try {
				return (Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()));
			} finally {
				DeleteObject(hBitmap);
			}
		}

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Null for a null bitmap.
		/// </summary>
		public static ImageSource ToImageSource(this Bitmap bitmap) {
			return bitmap == null ? null : BitmapToImageSource(bitmap);
		}

		public static BitmapSource ToBitmapSource(Bitmap bitmap) {
			// The cast cannot fail, because BitmapToImageSource returns the BitmapSource built
			// from the handle.
			return bitmap == null ? null : (BitmapSource)BitmapToImageSource(bitmap);
		}

		public static ImageSource IconToImageSource(Icon icon) {
			// Unlike the bitmap path, there is no null check, and the icon's handle stays owned by
			// the Icon.
			return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}

		/// <summary>
		/// Runs the action on the UI thread: inline when there is no Application or the caller is
		/// already on its thread, else through the dispatcher (waiting for it when synchronous).
		/// </summary>
		public static void InvokeMethod(Action action, bool synchronous = true) {
			var dispatcher = Application.Current?.Dispatcher;
			if (dispatcher == null || dispatcher.CheckAccess()) {
				action();
			} else if (synchronous) {
				dispatcher.Invoke(action);
			} else {
				dispatcher.BeginInvoke(action);
			}
		}

		/// <summary>
		/// The blur radius of the window's drop shadow, 0 without one.
		/// </summary>
		public static double GetShadowSize(this Window window) {
			return (window.Effect as DropShadowEffect)?.BlurRadius ?? 0;
		}

		public static System.Windows.Forms.IWin32Window GetWin32Window(this Window window) {
			// Before the WPF window has a native source, this handle is IntPtr.Zero.
			return new Win32Window(new WindowInteropHelper(window).Handle);
		}

		public static System.Drawing.Point ToWinPoint(this System.Windows.Point point) {
			// The casts truncate toward zero, so (10.7, -2.5) becomes (10, -2).
			return new System.Drawing.Point((int)point.X, (int)point.Y);
		}

		public static T FindParent<T>(DependencyObject child) where T : DependencyObject {
			// The search starts at the parent, not the child itself; the logical parent wins, and
			// the visual parent is tried only for Visual nodes.
			var parent = child == null ? null : (LogicalTreeHelper.GetParent(child) ?? (child is Visual ? VisualTreeHelper.GetParent(child) : null));
			if (parent == null || parent is T) {
				return parent as T;
			}
			return FindParent<T>(parent);
		}

		/// <summary>
		/// Lets WinForms APIs that take an owner window accept a WPF window's raw handle.
		/// </summary>
		private class Win32Window : System.Windows.Forms.IWin32Window {
			public Win32Window(IntPtr handle) {
				Handle = handle;
			}

			public IntPtr Handle { get; }
		}
	}
}
