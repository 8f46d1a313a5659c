using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Options page: outgoing connections (OutConnOptionsControlVM, editing OutConnOptionsVM).
    /// </summary>
    public partial class OutConnOptionsControl : UserControl
    {
        public OutConnOptionsControl()
        {
            InitializeComponent();
        }
    }
}
