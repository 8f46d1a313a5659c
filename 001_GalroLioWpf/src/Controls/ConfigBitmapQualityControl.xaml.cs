using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// The viewer's picture settings: a preset, or quality, size and frame rate
    /// (ConfigBitmapQualityVM).
    /// </summary>
    public partial class ConfigBitmapQualityControl : UserControl
    {
        public ConfigBitmapQualityControl()
        {
            InitializeComponent();
        }
    }
}
