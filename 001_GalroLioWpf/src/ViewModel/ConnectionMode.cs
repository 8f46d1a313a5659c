/*
 * Lists three connection modes; ControlRemoteComputer is 0 and so is the default.
 */
namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public enum ConnectionMode
    {
        ControlRemoteComputer,
        AllowRemoteControl,
        Meetings
    }

}
