/*
 * Lets a chat view model ask its owner about presenter mode and the computer name for a given
 * chat.
 */
using System.Windows;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public interface IChatControlVmOwner
    {
        bool IsPresenterMode { get; }
        string GetChatComputerName(RaChat chat);
    }
}
