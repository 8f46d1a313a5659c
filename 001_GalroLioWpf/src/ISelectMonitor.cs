/*
 * Exposes a SelectMonitorVM so views can bind to monitor selection.
 */
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation]
    public interface ISelectMonitor
    {
        SelectMonitorVM SelectMonitor { get; }
    }
}
