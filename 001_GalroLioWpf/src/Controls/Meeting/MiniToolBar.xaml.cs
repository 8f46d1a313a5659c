using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Meeting
{
    /// <summary>
    /// The meeting panel's small tool bar: microphone and volume; AutoExpandPanel gives it its MiniToolBarVM.
    /// </summary>
    public partial class MiniToolBar : UserControl
    {
        public MiniToolBar()
        {
            InitializeComponent();
        }
    }
}
