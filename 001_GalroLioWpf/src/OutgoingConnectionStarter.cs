/*
 * Runs one remote-desktop client session for a single outgoing connection. Start builds the window
 * and its view model on the UI thread, then wires a CoreClient to the connection, the view model,
 * this object as its events handler and the credentials object, then shows the window and starts
 * the client. Core client callbacks for state changes, chat and show-chat requests go on to the
 * owning events handler, and state changes also drive the lazily created file transfer UI. The
 * window's Closed handler does the teardown (detach display, terminate client, clear window
 * references, report termination with Id), and Terminate only closes the window to reach it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GalroLio.Client;
using GalroLio.Common;
using GalroLio.FileTransfer;
using GalroLio.Server;
using GalroLio.Wpf.ViewModel;
using TorbeRo.Shared;

namespace GalroLio.Wpf
{
    public class OutgoingConnectionStarter : ICoreClientEventsHandler, IFileTransferUiClientEventsHandler
    {
        private const string ClsName = "OutgoingConnectionStarter";

        private readonly OutgoingConnection                 _outgoingConnection;
        private          ICoreClientControl                 _coreClient;
        private          RemoteDesktopWindow                _remoteDesktopWindow;
        private          RemoteDesktopWindowVM              _remoteDesktopWindowVm;
        private readonly IOutConnectionStarterEventsHandler _eventsHandler;
        private          FileTransferUiClient               _fileTransferUi;

        /// <summary>
        /// Per-instance key: the collection class stores starters under it, and the close handler
        /// reports it back so the matching entry can be removed.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        public Guid Id => _id;

        /// <summary>
        /// Created with the starter, so SetServerCredentials can run before Start; it is passed to
        /// Copy there and given to the core client in Start.
        /// </summary>
        private readonly ServerCredentials _serverCredentials = new ServerCredentials();

        public OutgoingConnectionStarter(OutgoingConnection outgoingConnection, IOutConnectionStarterEventsHandler eventsHandler)
        {
            _outgoingConnection = outgoingConnection;
            _eventsHandler      = eventsHandler;
        }

        /// <summary>
        /// callerWindowHandle is used only to place the new window. Exceptions are logged, not
        /// rethrown to the caller.
        /// </summary>
        public void Start(IntPtr callerWindowHandle)
        {
            try
            {
                // Window creation goes through WpfHelper.InvokeMethod because StartNew calls Start
                // from a worker task, while WPF windows must be created on the UI thread.
                WpfHelper.InvokeMethod(() =>
                {
                    Logger.Notice("Client started: remoteServerId=" + _outgoingConnection.ServerIdentity.Credentials.Id);

                    _remoteDesktopWindow   = new RemoteDesktopWindow();
                    _remoteDesktopWindowVm = (RemoteDesktopWindowVM)_remoteDesktopWindow.DataContext;

                    // The file transfer UI is attached before the client exists; GetFileTransferUi
                    // creates it on first use, and the Connected branch in
                    // OnConnectionStateChanged reuses that same instance.
                    _remoteDesktopWindowVm.FileTransferUi = GetFileTransferUi();
                    _remoteDesktopWindowVm.RestoreWindowLocationOnStart(_remoteDesktopWindow, callerWindowHandle);

                    _coreClient = new CoreClient();

                    // Every setter runs before Start, so the client has its connection, display
                    // target, callbacks and credentials when it begins.
                    _coreClient.SetConnection(_outgoingConnection);
                    _coreClient.SetDisplayClient(_remoteDesktopWindowVm);
                    _coreClient.SetEventsHandler(this);
                    _coreClient.SetServerCredentials(_serverCredentials);

                    _remoteDesktopWindow.Closed += (a, d) =>
                    {
                        // The display link is cleared before Terminate, so the view model is
                        // already detached while the client shuts down.
                        _coreClient.SetDisplayClient(null);
                        _coreClient.Terminate();

                        // CloseArgs is read here, before the view model reference is set to null
                        // below.
                        OutgoingConnectionTerminateEventArgs args = new OutgoingConnectionTerminateEventArgs(_id)
                        {
                            Args = _remoteDesktopWindowVm.CloseArgs
                        };

                        // With these null, ActivateWindow, Terminate and
                        // OnOutConnectionsListChanged do nothing after the window has closed.
                        _remoteDesktopWindowVm = null;
                        _remoteDesktopWindow   = null;

                        _eventsHandler.OnConnectionTerminate(args);
                    };

                    _remoteDesktopWindow.Show();

                    _coreClient.Start();
                }, false);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.Start", e);
            }
        }

        /// <summary>
        /// A minimized window is first restored to Normal, because Activate alone does not
        /// un-minimize it.
        /// </summary>
        public void ActivateWindow()
        {
            if (_remoteDesktopWindow != null)
            {
                WpfHelper.InvokeMethod(() =>
                {
                    if (_remoteDesktopWindow.WindowState == WindowState.Minimized)
                    {
                        _remoteDesktopWindow.WindowState = WindowState.Normal;
                    }

                    _remoteDesktopWindow.Activate();
                }, false);
            }
        }

        /// <summary>
        /// Closing the window raises the Closed handler set up in Start, which does the whole
        /// teardown and notifies the events handler.
        /// </summary>
        public void Terminate()
        {
            if (_remoteDesktopWindow != null)
            {
                WpfHelper.InvokeMethod(() =>
                {
                    _remoteDesktopWindow.Close();
                }, false);
            }
        }

        public OutgoingConnection GetOutgoingConnection() => _outgoingConnection;
        
        /// <summary>
        /// The parent hears every change first. The branch then checks the connection's own State,
        /// not the argument. On Connected the file transfer UI gets the client id and the core
        /// client's file transfer control. On NotConnected an existing UI is told the connection
        /// closed. Other states change nothing here.
        /// </summary>
        public void OnConnectionStateChanged(SioState state)
        {
            _eventsHandler.OnConnectionStateChanged(state);

            if (_outgoingConnection.State == SioState.Connected)
            {
                GetFileTransferUi();

                _fileTransferUi.SetClientId(_outgoingConnection.ClientId);
                _fileTransferUi.SetFileTransferControl(_coreClient.GetFileTransferControl());
                _fileTransferUi.OnOutgoingConnectionStarted();
            }
            else if (_outgoingConnection.State == SioState.NotConnected)
            {
                _fileTransferUi?.OnCloseConnection();
            }
        }

        public void OnChatMessage(RaChatMessage message)
        {
            _eventsHandler.OnChatData(new ChatDataEventArgs() {ChatMessage = message});
        }

        public void OnChatTypeNotification(RaChatTypeNotification typeNotification)
        {
            _eventsHandler.OnChatData(new ChatDataEventArgs() {ChatTypeNotification = typeNotification});
        }

        public void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest)
        {
            _eventsHandler.OnShowOrCloseChatRequest(showChatRequest);
        }

        public void StartNewOutgoingConnection()
        {
            _eventsHandler.OnStartNewConnectionRequest(_remoteDesktopWindow);
        }

        /// <summary>
        /// The null check skips the client when this runs before Start; in that case the client
        /// gets the credentials object later, in Start.
        /// </summary>
        public void SetServerCredentials(ServerCredentials serverCredentials)
        {
            serverCredentials.Copy(_serverCredentials);
            _coreClient?.SetServerCredentials(serverCredentials);
        }

        public List<OutgoingConnection> GetOutgoingConnections(bool activeOnly)
        {
            return _eventsHandler.GetOutgoingConnections(activeOnly);
        }

        public void ActivateConnectionWindow(string clientId)
        {
            _eventsHandler.ActivateConnectionWindow(clientId);
        }

        public void ShowOptions(Type optionsCategoryControlType, Type defaultCategoryControlType, bool overrideManagedLimitations)
        {
            _eventsHandler.ShowOptions(optionsCategoryControlType, defaultCategoryControlType, _remoteDesktopWindow, overrideManagedLimitations);
        }

        /// <summary>
        /// Rebuilds the manage-connections menu; after the window closes the view model is null and
        /// nothing happens.
        /// </summary>
        public void OnOutConnectionsListChanged()
        {
            _remoteDesktopWindowVm?.InitManageConnectionsMenu();
        }

        public void SendLocalClipboardData(RaClipboardData data)
        {
            _coreClient.SendLocalClipboardData(data);
        }

        public void SendChatText(string chatComputerName, string text)
        {
            _coreClient.SendChatText(chatComputerName, text);
        }

        public void SendChatTypeNotification(string chatComputerName, bool startedButStopped)
        {
            _coreClient.SendChatTypeNotification(chatComputerName, startedButStopped);
        }

        /// <summary>
        /// Creates the UI once and then returns the same instance; Start, OnConnectionStateChanged
        /// and OnFileTransferSendRequestError all share it.
        /// </summary>
        public FileTransferUiClient GetFileTransferUi()
        {
            if (_fileTransferUi == null)
            {
                _fileTransferUi = new FileTransferUiClient(this); 
            }
            return _fileTransferUi;
        }

        /// <summary>
        /// Returns null once the window has closed.
        /// </summary>
        public DialogWindowVM GetOwnerWindowVm() => _remoteDesktopWindowVm;

        public bool IsFullScreenWindow => _remoteDesktopWindowVm.FullScreenMode;
        
        /// <summary>
        /// clientId is ignored here and in the methods below: a starter serves one connection, so
        /// the values always come from that connection.
        /// </summary>
        public string GetRemoteComputerId(string clientId)
        {
            return _outgoingConnection.ServerIdentity.Credentials.Id;
        }
        
        public string GetRemoteComputerName(string clientId)
        {
            return _outgoingConnection.DisplayComputerName();
        }

        /// <summary>
        /// Returns an empty RaVersionInfo when the connection or its server identity is null.
        /// </summary>
        public RaVersionInfo GetRemoteVersion(string clientId)
        {
            if (_outgoingConnection?.ServerIdentity == null)
            {
                return new RaVersionInfo();
            }
            return _outgoingConnection.ServerIdentity.VersionInfo;
        }

        public bool IsManagedConnection(string clientId)
        {
            return _outgoingConnection.IsManaged;
        }
        
        public bool IsControlEnabled => _outgoingConnection.ControlEnabled;
        
        public void SendFileTransferSendRequest(FileSystemItemsRequest request)
        {
            _coreClient.SendFileTransferSendRequest(request);
        }

        public void SendFileTransferSendRequestError(string error)
        {
            _coreClient.SendFileTransferSendRequestError(error);
        }

        /// <summary>
        /// Going through GetFileTransferUi means the error is still delivered if the UI has not
        /// been created yet.
        /// </summary>
        public void OnFileTransferSendRequestError(string clientId, string error)
        {
            GetFileTransferUi().OnFileTransferSendRequestError(clientId, error);
        }

        /// <summary>
        /// Every starter returns the same shared RaAudio instance.
        /// </summary>
        public IAudioEventsHandler GetAudioEventsHandler()
        {
            return RaAudio.Instance;
        }
    }
}
