using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Logins are blocked after failed attempts: when they unlock, and what to reset (LoginAttemptsInfoControlVM).
    /// </summary>
    public partial class LoginAttemptsInfoControl : UserControl
    {
        public LoginAttemptsInfoControl()
        {
            InitializeComponent();
        }
    }
}
