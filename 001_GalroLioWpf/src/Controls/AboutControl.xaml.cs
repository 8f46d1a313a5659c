using System.Windows;
using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for AboutControl.xaml
	/// </summary>
[System.Reflection.Obfuscation]
	public partial class AboutControl : UserControl
	{
		/// <summary>
		/// No code-behind logic; the content is defined in XAML.
		/// </summary>
		public AboutControl()
		{
			InitializeComponent();
		}
	}
}
