/*
 * IncomingConnectionInfoVM presents one incoming connection. It builds the brief label from the
 * computer name, the channel toolkit and the recording state. It also passes control, disconnect
 * and audio requests to the core server for its ClientId. The control and disconnect actions first
 * check that the server still lists an active connection with that ClientId, and they log failures
 * instead of rethrowing.
 */
using System;
using System.Linq;
using GalroLio.Common;
using GalroLio.Wpf.Utils;
using GalroLio.Server;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class IncomingConnectionInfoVM: ConnectionInfoVMBase
    {
        private const string ClsName = "IncomingConnectionInfoVM";

        private readonly IncomingConnection _incomingConnection;
        private readonly ICoreServerControl _coreServer;

        /// <summary>
        /// Leaves the connection and the server unset. SetBriefInfo handles that case, but the
        /// methods that call _coreServer need the two-argument constructor.
        /// </summary>
        public IncomingConnectionInfoVM(string computerName)
        {
            ComputerName = computerName;
            
        }

        public IncomingConnectionInfoVM(IncomingConnection incomingConnection, ICoreServerControl coreServer)
            : base(incomingConnection)
        {
            _incomingConnection = incomingConnection;
            _coreServer = coreServer;
        }

        public IncomingConnection Core => _incomingConnection;

        protected override void SetBriefInfo()
        {
            // Builds text such as "NAME [toolkit] <recording text>". The bracket part is skipped
            // when there is no channel info or the toolkit string is empty.
            var value = ComputerName;
            if (_incomingConnection != null && _incomingConnection.ChannelInfo != null)
            {
                string tookit = RaConvert.ToString(_incomingConnection.ChannelInfo.Type, false);
                if (!string.IsNullOrEmpty(tookit))
                {
                    value += " [" + tookit + "]";
                }
            }

            var shouldShowRecording = IsSessionRecordingON;
            if (shouldShowRecording)
            {
                value += " " + Properties.Resources.strRecordingON;
            }

            BriefInfo = value;
        }

        public override void SetClientControlEnabled(bool controlEnabled)
        {
            try
            {
                // The server exposes only a toggle, so it is toggled only when an active
                // connection for this client has a different ControlEnabled. For example,
                // requesting true while it is already true does nothing.
                var connection = _coreServer.GetActiveIncomingConnections()
                    .Any(connection => connection.ClientId == ClientId &&
                              connection.ControlEnabled != controlEnabled);

                if (connection)
                {
                    _coreServer.ToggleClientControlEnabled(ClientId);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".SetClientControlEnabled", ex);
            }
        }

        public override void DisconnectClient()
        {
            try
            {
                // Only a client that is still in the active list is disconnected, and
                // DisconnectedByUser is given as the reason.
                var connection = _coreServer.GetActiveIncomingConnections().Any(connection => connection.ClientId == ClientId);

                if (connection)
                {
                    _coreServer.DisconnectClient(ClientId, RaClientDisconnectReasonCode.DisconnectedByUser);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".DisconnectClient", ex);
            }
        }

        protected override void SetClientAudioParameters(RaAudioParameters audioParameters)
        {
            // Unlike the other actions, this call has no active-connection check and no try/catch,
            // so exceptions reach the caller.
            _coreServer.SendClientAudioParameters(ClientId, audioParameters);
        }
    }
}
