using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.InConnection
{
    /// <summary>
    /// The clients connected to this machine, with chat and disconnect (IncomingConnectionWindowVM).
    /// </summary>
    public partial class IncomingConnectionControl : UserControl
    {
        public IncomingConnectionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chat shown in the panel (a meeting's).
        /// </summary>
        public ChatControl ChatControl
        {
            get => chatPresenter.Content as ChatControl;
            set => chatPresenter.Content = value;
        }
    }
}
