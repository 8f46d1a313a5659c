using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// One to five stars for the session (EnterRatingPointsControlVM).
    /// </summary>
    public partial class EnterRatingPointsControl : UserControl
    {
        public EnterRatingPointsControl()
        {
            InitializeComponent();
        }
    }
}
