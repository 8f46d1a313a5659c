using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Text typed for the remote computer (EnterPasswordVM).
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class EnterPasswordControl : UserControl
    {
        public EnterPasswordControl()
        {
            InitializeComponent();
        }
    }
}
