/*
 * Gives options view models one Save method that their owner can call.
 */
namespace GalroLio.Wpf.ViewModel.Options
{
    [System.Reflection.Obfuscation]
    public interface IOptionsVM
    {
        void Save();
    }
}
