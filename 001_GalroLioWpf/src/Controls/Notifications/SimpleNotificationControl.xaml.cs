using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Notifications
{
    /// <summary>
    /// A toast's image, header and message; a click runs its open command (SimpleNotificationVM).
    /// </summary>
    public partial class SimpleNotificationControl : UserControl
    {
        public SimpleNotificationControl()
        {
            InitializeComponent();
        }
    }
}
