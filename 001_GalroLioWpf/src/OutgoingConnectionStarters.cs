/*
 * Keeps a registry of outgoing connection starters keyed by Id. It relays their events to one
 * outer events handler and fans UI commands (clipboard, chat, credentials, file transfer, window
 * activation) out to the matching starters. Starters call back into this class as their event
 * handler. A termination removes the starter and tells every remaining starter that the list
 * changed, and so does a state change to Connected or Connecting. One ServerCredentials instance
 * is shared by all starters and re-pushed to them whenever SetServerCredentials runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalroLio.Client;
using GalroLio.Common;
using GalroLio.FileTransfer;
using GalroLio.Server;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    public class OutgoingConnectionStarters : IOutConnectionStarterEventsHandler
    {
        private const string ClsName = "OutgoingConnectionStarters";
        
        private readonly IOutConnectionStartersEventsHandler                     _eventsHandler;
        /// <summary>
        /// Keyed by each starter's Id, which is also the Id carried in the terminate event args. It
        /// is concurrent because StartNew adds entries from thread-pool tasks while other methods
        /// enumerate it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, OutgoingConnectionStarter> _starters = new ConcurrentDictionary<Guid, OutgoingConnectionStarter>();
        
        /// <summary>
        /// A single instance whose reference is given to every starter, both at start and in
        /// SetServerCredentials.
        /// </summary>
        private readonly ServerCredentials _serverCredentials = new ServerCredentials();

        public OutgoingConnectionStarters(IOutConnectionStartersEventsHandler eventsHandler)
        {
            _eventsHandler = eventsHandler;
        }

        public void StartNew(OutgoingConnection outgoingConnection, IntPtr callerWindowHandle)
        {
            // Creating and starting the starter runs on a thread-pool task, so StartNew returns at
            // once. Errors are only logged and never reach the caller.
            Task.Run(() =>
            {
                try
                {
                    OutgoingConnectionStarter starter = new OutgoingConnectionStarter(outgoingConnection, this);
                    // The starter is added before Start, so callbacks raised while it starts
                    // already find it in the collection.
                    _starters.TryAdd(starter.Id, starter);
                    
                    starter.SetServerCredentials(_serverCredentials);
                    starter.Start(callerWindowHandle);
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.StartNew", e);
                }
            });
        }

        public void OnConnectionStateChanged(SioState state)
        {
            _eventsHandler.OnOutConnectionsListChanged();
            
            // Only Connected and Connecting push the list change down to the starters. Every state
            // change still notifies the outer handler.
            if (state == SioState.Connected || state == SioState.Connecting)
            {
                OnStartersCollectionChanged();
            }
        }

        public void OnConnectionTerminate(OutgoingConnectionTerminateEventArgs terminateEventArgs)
        {
            // Removing the starter first means that the starters and the outer handler notified
            // below see a list without the terminated connection.
            _starters.TryRemove(terminateEventArgs.Id, out _);
            
            OnStartersCollectionChanged();
            
            _eventsHandler.OnOutConnectionsListChanged();
            _eventsHandler.OnOutConnectionsDisplayTerminated(terminateEventArgs.Args);
        }

        private void OnStartersCollectionChanged()
        {
            foreach (OutgoingConnectionStarter starter in _starters.Values)
            {
                starter.OnOutConnectionsListChanged();
            }
        }

        public void OnChatData(ChatDataEventArgs chatData)
        {
            _eventsHandler.OnChatData(chatData);
        }

        public void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest)
        {
            _eventsHandler.OnShowOrCloseChatRequest(showChatRequest);
        }

        public void OnStartNewConnectionRequest(Window ownerWindow)
        {
            _eventsHandler.OnStartNewOutConnectionRequest(ownerWindow);
        }

        public void StopAll()
        {
            // The loop exits only when Count reaches zero. The only removal shown is the TryRemove
            // in OnConnectionTerminate, so each Terminate is expected to lead back there.
            while (_starters.Count > 0)
            {
                foreach (OutgoingConnectionStarter starter in _starters.Values)
                {
                    starter.Terminate();
                    // Ends the enumeration after one Terminate, so each pass re-reads a collection
                    // that may have just changed.
                    break;
                }
            }
        }

        public void ActivateConnectionWindow(string clientId)
        {
            try
            {
                // Acts on the first starter whose connection has this ClientId. If there is no
                // match, nothing happens.
                OutgoingConnectionStarter starter = _starters.Values.FirstOrDefault(starterItem => starterItem.GetOutgoingConnection().ClientId == clientId);
                starter?.ActivateWindow();
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ActivateWindow", e);
            }
        }

        public void ShowOptions(Type optionsCategoryControlType, Type defaultCategoryControlType, Window ownerWindow, bool overrideManagedLimitations)
        {
            _eventsHandler.ShowOptions(optionsCategoryControlType, defaultCategoryControlType, ownerWindow, overrideManagedLimitations);
        }

        public void SendLocalClipboardData(RaClipboardData data)
        {
            try
            {
                // Connections still in Connecting are skipped. Only Connected ones receive
                // clipboard data.
                foreach (OutgoingConnectionStarter starter in _starters.Values.Where(starter => starter.GetOutgoingConnection().State == SioState.Connected))
                {
                    starter.SendLocalClipboardData(data);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.SendLocalClipboardData", e);
            }
        }

        public void SendChatData(ChatDataEventArgs e)
        {
            try
            {
                // Targets connected starters whose server credentials Id equals e.GetServerId().
                // One event can carry both a message and a typing notification, and each is sent.
                foreach (OutgoingConnectionStarter starter in _starters.Values.Where(starter => starter.GetOutgoingConnection().State == SioState.Connected && starter.GetOutgoingConnection().ServerIdentity.Credentials.Id == e.GetServerId()))
                {
                    if (e.ChatMessage != null)
                    {
                        starter.SendChatText(e.ChatMessage.ComputerName, e.ChatMessage.Text);
                    }

                    if (e.ChatTypeNotification != null)
                    {
                        starter.SendChatTypeNotification(e.ChatTypeNotification.ComputerName, e.ChatTypeNotification.StartedButStopped);
                    }
                }
            }
            catch (Exception e1)
            {
                Logger.Error($"{ClsName}.SendChatData", e1);
            }
        }

        public void SetServerCredentials(ServerCredentials serverCredentials)
        {
            // Copy is called on the incoming credentials with the shared instance as its argument.
            // The shared reference, not the argument, is then handed to every starter.
            serverCredentials.Copy(_serverCredentials);

            foreach (OutgoingConnectionStarter starter in _starters.Values)
            {
                starter.SetServerCredentials(_serverCredentials);
            }
        }
        
        public List<OutgoingConnection> GetOutgoingConnections(bool activeOnly = false)
        {
            List<OutgoingConnection> items = new List<OutgoingConnection>();
            
            try
            {
                // With activeOnly false every connection is returned. With true, only Connected or
                // Connecting ones are kept. On an error, the list is returned as it stands after
                // logging.
                items.AddRange(_starters.Values.Where(starter => !activeOnly || starter.GetOutgoingConnection().State == SioState.Connected || starter.GetOutgoingConnection().State == SioState.Connecting).Select(starter => starter.GetOutgoingConnection()));
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.GetActiveOutgoingConnections", e);
            }

            return items;
        }

        public void SendFileTransferSendRequest(string serverId, FileSystemItemsRequest request)
        {
            // Sends only to the first starter for this server id, and does nothing if none
            // matches. Unlike the other senders, it has no try/catch, so exceptions reach the
            // caller.
            _starters.Values.FirstOrDefault(item => item.GetOutgoingConnection().ServerIdentity.Credentials.Id == serverId)?.SendFileTransferSendRequest(request);
        }
    }
}
