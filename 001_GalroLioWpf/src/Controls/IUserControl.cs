/*
 * Lets a user control decide where focus lands when it is first shown.
 */
namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public interface IUserControl
    {
        void SetInitialFocus();
    }
}
