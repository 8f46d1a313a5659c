/*
 * Callbacks that a single outgoing connection starter raises to its owner. They cover connection
 * state changes, termination, chat data, requests to show or close chat, requests to start another
 * connection, listing and activating connections, and opening options.
 */
using System.Collections.Generic;
using System.Windows;
using GalroLio.Client;
using GalroLio.Common;

namespace GalroLio.Wpf
{
    public interface IOutConnectionStarterEventsHandler
    {
        void OnConnectionStateChanged(SioState state);
        void OnConnectionTerminate(OutgoingConnectionTerminateEventArgs terminateArgs);
        void OnChatData(ChatDataEventArgs chatData);
        void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest);
        void OnStartNewConnectionRequest(Window ownerWindow);
        List<OutgoingConnection> GetOutgoingConnections(bool activeOnly);
        void ActivateConnectionWindow(string clientId);
        /// <summary>
        /// Every argument here is required, unlike ShowOptions in the plural starters handler,
        /// which gives all four a default.
        /// </summary>
        void ShowOptions(System.Type optionsCategoryControlType,
            System.Type defaultCategoryControlType, Window ownerWindow, bool overrideManagedLimitations);
    }
}
