/*
 * Code-behind for a user control that does nothing beyond loading its layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for ApplyReservedKeyCombinationControl.xaml
	/// </summary>
	public partial class ApplyReservedKeyCombinationControl : UserControl
	{
		public ApplyReservedKeyCombinationControl()
		{
			InitializeComponent();
		}
	}
}
