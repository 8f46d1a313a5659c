using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// A password or text with its preface (EnterPasswordVM).
    /// </summary>
    public partial class EnterPasswordControl : UserControl
    {
        public EnterPasswordControl()
        {
            InitializeComponent();
        }
    }
}
