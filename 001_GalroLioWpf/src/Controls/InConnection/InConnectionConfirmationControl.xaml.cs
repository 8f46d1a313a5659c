using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.InConnection
{
    /// <summary>
    /// A client asks to connect: what it may see and do, or a refusal (InConnectionConfirmationVM).
    /// </summary>
    public partial class InConnectionConfirmationControl : UserControl
    {
        public InConnectionConfirmationControl()
        {
            InitializeComponent();
        }
    }
}
