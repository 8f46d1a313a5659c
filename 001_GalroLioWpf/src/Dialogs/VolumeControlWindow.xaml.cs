/*
 * Code-behind for a window that hosts a volume control. The constructor gives the IVolumeControl
 * it receives to the embedded control's VolumeControlVM and sets that view model's AutoClose to
 * false. If the embedded DataContext is not a VolumeControlVM, neither value is set.
 */
using System.Windows;
using System.Windows.Controls;
using GalroLio.Common;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Dialogs
{
	/// <summary>
	/// Interaction logic for VolumeControlWindow.xaml
	/// </summary>
[System.Reflection.Obfuscation]
	public partial class VolumeControlWindow : Window
	{
		#region Fields

		public bool IsClosed;

		#endregion Fields

		#region Constructor - Destructors

		public VolumeControlWindow(IVolumeControl initVolumeControl)
		{
			InitializeComponent();

			VolumeControlVM dataContext = volumeControl.DataContext as VolumeControlVM;
			if (dataContext != null)
			{
				dataContext.VolumeControl = initVolumeControl;
				dataContext.AutoClose = false;
			}
		}

		#endregion Constructor - Destructors
	}
}
