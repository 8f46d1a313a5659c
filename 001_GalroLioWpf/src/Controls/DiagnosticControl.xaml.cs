using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The diagnostic report form: e-mail and problem description, sent or saved with the logs (DiagnosticControlVM).
    /// </summary>
    public partial class DiagnosticControl : UserControl
    {
        public DiagnosticControl()
        {
            InitializeComponent();
        }
    }
}
