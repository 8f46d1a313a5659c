using System.ComponentModel;
using System.Windows;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Controls.InConnection
{
    /// <summary>
    /// The window of this machine's incoming connections while there are any (IncomingConnectionWindowVM).
    /// </summary>
    public partial class IncomingConnectionWindow : Window
    {
        public IncomingConnectionWindow()
        {
            InitializeComponent();
            Loaded += (sender, e) => ((DialogWindowVM)DataContext).OnLoaded(sender, e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            ((DialogWindowVM)DataContext).Closing(this, e);
            base.OnClosing(e);
        }
    }
}
