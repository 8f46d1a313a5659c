using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The viewer's connection info (its DataContext is an OutgoingConnectionInfoVM).
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class OutgoingConnectionInfoControl : UserControl
    {
        public OutgoingConnectionInfoControl()
        {
            InitializeComponent();
        }
    }
}
