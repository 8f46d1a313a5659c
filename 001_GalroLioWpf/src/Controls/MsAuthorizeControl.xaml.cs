using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The managed system's account for the service (MsAuthorizeVM).
    /// </summary>
    public partial class MsAuthorizeControl : UserControl
    {
        public MsAuthorizeControl()
        {
            InitializeComponent();
        }
    }
}
