/*
 * Callbacks raised to the owner of all outgoing connection starters, plus the flags passed when
 * their display ends. Here the window and type arguments are nullable, and ShowOptions has
 * defaults, so a call with no arguments passes three nulls and false.
 */
using System;
using System.Windows;
using GalroLio.Common;

namespace GalroLio.Wpf
{
    public interface IOutConnectionStartersEventsHandler
    {
        void OnOutConnectionsListChanged();
        void OnChatData(ChatDataEventArgs chatData);
        void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest);
        void OnOutConnectionsDisplayTerminated(OutConnDisplayTerminateArgs args);
        void OnStartNewOutConnectionRequest(Window? ownerWindow);
        void ShowOptions(Type? optionsCategoryControlType = null, 
            Type? defaultCategoryControlType = null, Window? ownerWindow = null,
            bool overrideManagedLimitations = false);
    }

    [Flags]
    [System.Reflection.Obfuscation]
    public enum OutConnDisplayTerminateArgs
    {
        None = 0,
        No = None,
        Default = None,
        ManageLicense = 1 << 0
    }
}
