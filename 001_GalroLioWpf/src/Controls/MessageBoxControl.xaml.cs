using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The message, image and countdown of a message box; its buttons are the chrome of its
    /// MessageBoxVM.
    /// </summary>
    public partial class MessageBoxControl : UserControl
    {
        public MessageBoxControl()
        {
            InitializeComponent();
        }
    }
}
