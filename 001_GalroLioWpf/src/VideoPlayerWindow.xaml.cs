using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The session record player; a file name given plays at once.
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class VideoPlayerWindow : Window
    {
        public VideoPlayerWindow(string videoFileName)
        {
            InitializeComponent();
            var viewModel = (VideoPlayerWindowVM)DataContext;
            viewModel.PredefinedVideoFileName = videoFileName ?? string.Empty;
            DisplaySessionWindow.Wire(this, viewModel);
        }

        private void Slider_OnDragStarted(object sender, DragStartedEventArgs e) => ((VideoPlayerWindowVM)DataContext).SliderDragInProgress = true;

        private void Slider_OnDragCompleted(object sender, DragCompletedEventArgs e) => ((VideoPlayerWindowVM)DataContext).SliderDragInProgress = false;
    }
}
