using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The viewer's "new connection" dialog (NewOutConnectionVM).
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class NewOutConnectionControl : UserControl
    {
        public NewOutConnectionControl()
        {
            InitializeComponent();
        }
    }
}
