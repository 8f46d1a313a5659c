using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Options page: the log level (LoggingOptionsControlVM, editing LoggingOptionsVM).
    /// </summary>
    public partial class LoggingOptionsControl : UserControl
    {
        public LoggingOptionsControl()
        {
            InitializeComponent();
        }
    }
}
