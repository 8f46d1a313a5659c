using System.ComponentModel;

namespace GalroLio.Common
{
    /// <summary>
    /// What the volume control changes: the volume (0 to 100) and muting.
    /// </summary>
    public interface IVolumeControl : INotifyPropertyChanged
    {
        int Volume { get; set; }
        bool Muted { get; set; }
    }
}
