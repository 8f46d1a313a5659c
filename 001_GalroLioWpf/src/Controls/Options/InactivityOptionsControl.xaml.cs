using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Disconnect after a time without input (InactivityOptionsVM), shown inside the security page.
    /// </summary>
    public partial class InactivityOptionsControl : UserControl
    {
        public InactivityOptionsControl()
        {
            InitializeComponent();
        }
    }
}
