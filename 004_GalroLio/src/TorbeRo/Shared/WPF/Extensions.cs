/*
 * Registers attached properties that XAML can set on any element: image content, image width,
 * height, margin and background, a double, a text, and a shift-wheel scrolling flag. It also holds
 * two static helpers, one for z-order and one for opening a button's context menu. Every property
 * is registered with object as its type, so the typed setters only constrain code callers and the
 * getters return object. Only the shift-wheel flag has a change callback; the other properties
 * just store their values.
 */
#region Using directives

using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace TorbeRo.Shared.WPF {
	/// <summary>
	///   Provides access to attached XAML properties.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class Extensions {
		#region Public properties

		/// <summary>
		/// Default is null, meaning no left image.
		/// </summary>
		public static readonly DependencyProperty LeftImageProperty = DependencyProperty.RegisterAttached("LeftImage", typeof(object), typeof(Extensions), new PropertyMetadata(null));

		public static void SetLeftImage(UIElement element, object value) {
			element.SetValue(LeftImageProperty, value);
		}

		public static object GetLeftImage(UIElement element) {
			return element.GetValue(LeftImageProperty);
		}

		/// <summary>
		/// Default margin is a zero Thickness; its setter and getter appear further down.
		/// </summary>
		public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.RegisterAttached("ImageMargin", typeof(object), typeof(Extensions), new PropertyMetadata(new Thickness(0)));

		public static void SetImageWidth(UIElement element, double value) {
			element.SetValue(ImageWidthProperty, value);
		}

		public static object GetImageWidth(UIElement element) {
			return element.GetValue(ImageWidthProperty);
		}

		/// <summary>
		/// Default is the double 0.0 stored in an object-typed property; ImageHeight and
		/// DoubleValue use the same default.
		/// </summary>
		public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.RegisterAttached("ImageWidth", typeof(object), typeof(Extensions), new PropertyMetadata(0.0));

		public static void SetImageBackground(UIElement element, Brush value) {
			element.SetValue(ImageBackgroundProperty, value);
		}

		public static object GetImageBackground(UIElement element) {
			return element.GetValue(ImageBackgroundProperty);
		}

		public static readonly DependencyProperty ImageBackgroundProperty = DependencyProperty.RegisterAttached("ImageBackground", typeof(object), typeof(Extensions), new PropertyMetadata(null));

		public static void SetImageMargin(UIElement element, Thickness value) {
			element.SetValue(ImageMarginProperty, value);
		}

		public static object GetImageMargin(UIElement element) {
			return element.GetValue(ImageMarginProperty);
		}

		public static void SetImageHeight(UIElement element, double value) {
			element.SetValue(ImageHeightProperty, value);
		}

		public static object GetImageHeight(UIElement element) {
			return element.GetValue(ImageHeightProperty);
		}

		public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.RegisterAttached("ImageHeight", typeof(object), typeof(Extensions), new PropertyMetadata(0.0));

		public static void SetDoubleValue(UIElement element, double value) {
			element.SetValue(DoubleValueProperty, value);
		}

		public static object GetDoubleValue(UIElement element) {
			return element.GetValue(DoubleValueProperty);
		}

		public static readonly DependencyProperty DoubleValueProperty = DependencyProperty.RegisterAttached("DoubleValue", typeof(object), typeof(Extensions), new PropertyMetadata(0.0));

		public static void SetTextValue(UIElement element, string value) {
			element.SetValue(TextValueProperty, value);
		}

		public static object GetTextValue(UIElement element) {
			return element.GetValue(TextValueProperty);
		}

		public static readonly DependencyProperty TextValueProperty = DependencyProperty.RegisterAttached("TextValue", typeof(object), typeof(Extensions), new PropertyMetadata(null));

		public static void SetHorizontalScrollOnShiftWheel(UIElement element, bool value) {
			element.SetValue(HorizontalScrollOnShiftWheelProperty, value);
		}

		public static object GetHorizontalScrollOnShiftWheel(UIElement element) {
			return element.GetValue(HorizontalScrollOnShiftWheelProperty);
		}

		/// <summary>
		/// Default false. Changing the value runs the callback below, which wires up the wheel
		/// handling.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollOnShiftWheelProperty = DependencyProperty.RegisterAttached("HorizontalScrollOnShiftWheel", typeof(object), typeof(Extensions), new PropertyMetadata(false, HorizontalScrollOnShiftWheelChangedCallback));

		/// <summary>
		/// The handler is attached on every change of the value, whatever the new value is, and it
		/// is never removed. Setting the flag twice therefore attaches two handlers.
		/// </summary>
		private static void HorizontalScrollOnShiftWheelChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
			// Only a Panel gets wheel handling; any other element is left alone.
			if (!(dependencyObject is Panel panel)) {
				return;
			};

			panel.PreviewMouseWheel += (sender, args) => {
				// Looked up on each wheel event, and only the first ScrollViewer among the panel's
				// direct children is used.
				var scrollViewer = panel.Children.OfType<ScrollViewer>().FirstOrDefault();
				if (scrollViewer == null) {
					return;
				}

				// Modifiers must be exactly Shift, so Shift+Ctrl falls through to normal
				// scrolling.
				if (Keyboard.Modifiers != ModifierKeys.Shift) {
					return;
				}

				// Wheel down (negative Delta, e.g. -120) scrolls one line right; wheel up scrolls
				// one line left.
				if (args.Delta < 0) {
					scrollViewer.LineRight();
				} else {
					scrollViewer.LineLeft();
				}

				// Marking the event handled keeps the ScrollViewer from also scrolling vertically.
				args.Handled = true;
			};
		}

		#endregion

		/// <summary>
		/// Moves the element to front by setting ZIndex property to a bigger number than the one that other elements have.
		/// </summary>
		/// <param name="element">Element to be moved to front.</param>
		public static void BringToFront(FrameworkElement element) {
			// Only elements whose logical parent is a Panel can be reordered.
			var parent = element.Parent as Panel;
			if (parent == null) {
				return;
			}

			// Starting at 0 makes the result at least 1. For example, siblings with z-indexes 2
			// and 5 give the element 6. The element's own index is skipped, so calling this again
			// on the front element keeps it at 6 instead of climbing.
			var maxZIndex = 0;
			foreach (var child in parent.Children.OfType<UIElement>()) {
				if (child != element) {
					maxZIndex = System.Math.Max(Panel.GetZIndex(child), maxZIndex);
				}
			}

			Panel.SetZIndex(element, maxZIndex + 1);
		}

		#region Public interface Open context menu

		/// <summary>
		/// Opens context menu of a specified button.
		/// </summary>
		/// <param name="buttonAsObject">Button that opens context menu.</param>
		/// <param name="placementMode">Position of the context menu relative to the button.</param>
		public static void OpenButtonContextMenu(object buttonAsObject, PlacementMode placementMode = PlacementMode.Bottom) {
			// A non-Button argument or a button without a context menu is ignored silently.
			var button = buttonAsObject as Button;
			if (button == null) {
				return;
			}

			if (button.ContextMenu == null) {
				return;
			}

			// The target and placement are set before IsOpen so that the menu opens relative to
			// this button.
			button.ContextMenu.IsEnabled = true;
			button.ContextMenu.PlacementTarget = button;
			button.ContextMenu.Placement = placementMode;
			button.ContextMenu.IsOpen = true;
		}

		#endregion
	}
}
