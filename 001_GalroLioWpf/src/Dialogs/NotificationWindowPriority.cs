/*
 * Ranks notification windows; Normal is 0, so it is also the default value.
 */
namespace GalroLio.Wpf.Dialogs
{
    [System.Reflection.Obfuscation]
    public enum NotificationWindowPriority 
    {
        Normal,
        High
    }
}
