/*
 * Lets file transfer UI find its owner dialog view model and whether that window is full screen.
 */
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation]
    public interface IFileTransferUiEventsHandlerBase
    {
        DialogWindowVM GetOwnerWindowVm();
        bool IsFullScreenWindow { get; }
    }
}
