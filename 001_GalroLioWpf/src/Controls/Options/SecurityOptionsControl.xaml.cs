using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Options page: incoming connections and their security (SecurityOptionsControlVM, editing SecurityOptionsVM).
    /// </summary>
    public partial class SecurityOptionsControl : UserControl
    {
        public SecurityOptionsControl()
        {
            InitializeComponent();
        }
    }
}
