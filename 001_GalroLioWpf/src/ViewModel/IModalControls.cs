/*
 * Exposes the owner's ModalControlsVM instance.
 */
namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public interface IModalControls
    {
        ModalControlsVM ModalControls { get; }
    }
}
