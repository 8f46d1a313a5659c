using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Volume slider and mute switch of an IVolumeControl (VolumeControlVM).
    /// </summary>
    public partial class VolumeControl : UserControl
    {
        public VolumeControl()
        {
            InitializeComponent();
        }
    }
}
