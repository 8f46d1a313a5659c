/*
 * Read-only access to a password, its formatted form and its accessible name.
 */
namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public interface IPasswordContainerVm
    {
        string Password { get; }
        string FormattedPassword { get; }
        string PasswordAccessibleName { get;}
    }
}
