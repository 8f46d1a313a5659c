using System.Linq;
using System.Windows;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The open session record players, closed together when the app shuts down.
    /// </summary>
    public class VideoPlayersController
    {
        public static VideoPlayersController Instance { get; } = new VideoPlayersController();

        private VideoPlayersController()
        {
        }

        public void CloseAll()
        {
            TorbeRo.Shared.WpfHelper.InvokeMethod(() =>
            {
                foreach (var window in Application.Current?.Windows.OfType<VideoPlayerWindow>().ToList() ?? new System.Collections.Generic.List<VideoPlayerWindow>())
                    window.Close();
            }, false);
        }
    }
}
