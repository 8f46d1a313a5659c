/*
 * Publishes RaService over the local net-object channel: each incoming binary command is
 * dispatched by name to a handler. Each handler reads its payload with ByteArrayExtractor, calls
 * the matching RaService method, and writes any reply with ByteArrayBuilder. Replies are sent
 * through SendCommand, using the reply id read as the payload's first field, to the connection the
 * request came from. The single instance must be started with OnStart before commands arrive and
 * stopped with OnStop. Command names that match none of the known ones are checked as responses to
 * requests sent through the shared SyncBinaryRequests object.
 */
using System;
using System.IO;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.WinApi;
using GalroLio.DirectConnection;
using Microsoft.Win32;

// ReSharper disable EmptyGeneralCatchClause

namespace JaldaNo
{
    public class RaServiceAsNetServer : RaNetServerLocalBase
    {
        /// <summary>
        /// Created on the first read of Instance and kept for the life of the process.
        /// </summary>
        private static RaServiceAsNetServer _instance;
        private readonly RaService _core = new RaService();
        /// <summary>
        /// Matches responses to requests sent through SendCommand; fed from the default branch of
        /// OnNetCommand and cancelled in OnStop.
        /// </summary>
        private readonly SyncBinaryRequests _sync;

        #region - RaNetServerLocalBase -

        public static RaServiceAsNetServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RaServiceAsNetServer();
                }
                return _instance;
            }
        }

        private RaServiceAsNetServer() :
            base(RaConfigStatic.ServiceNetObjectsServerId, RaConfigStatic.ServiceNetObjectsMainPrefix,
                new RaChannelConnectionIdentity(RaChannelConnectionType.None), "RaServiceAsNetServer")
        {
            _sync = new SyncBinaryRequests(ClsName, SendCommand);

            // Relays the core's event; the sender passed on is the RaService instance, not this
            // server.
            _core.WindowsShutdownRequested += (s, e) => OnWindowsShutdownRequest?.Invoke(s, e);
        }

        public event EventHandler OnWindowsShutdownRequest;

        public void OnStart()
        {
            try
            {
                // Service files are cleared first; then the server starts on the file "srv-m" in
                // the service folder. On Windows only, the resulting OpenedPort is recorded, which
                // needs NetStart to have run first.
                ServiceFiles.Instance.ClearAll();

                var fileName = Path.Combine(RaFolders.ServicePath(), "srv-m");
                NetStart(fileName);
                if (OperatingSystem.IsWindows())
                {
                    ServiceFiles.Instance.SetPort(OpenedPort);
                }
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".OnStart", e);
            }
        }

        public void OnStop()
        {
            try
            {
                // Pending synchronous requests are cancelled before the network layer stops.
                _sync.Cancel();

                NetStop();
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".OnStop", e);
            }
        }

        /// <summary>
        /// Nothing is done on shutdown.
        /// </summary>
        public void OnShutdown()
        {

        }

        protected override void OnNetCommand(object sender, NetCommandEventArgs e)
        {

            // Read before the try so the catch can put the command name in the log.
            var cmd = e.NetCommand.BinaryCommand.Command;

            try
            {
                // OnWinShutdownReq, TermInConn, UpdAndStartAsUsr, MsCancelOp and Stop send no
                // reply; every other named command answers the sender.
                switch (cmd)
                {
                    case "StartAsUsr":
                        InCmd_StartAsUser(e.NetCommand);
                        break;

                    case "UpdAndStartAsUsr":
                        InCmd_UpdateAndStartAsUser(e.NetCommand);
                        break;

                    case "SaveRegStr":
                        InCmd_SaveRegistryString(e.NetCommand);
                        break;

                    case "DelRegKey":
                        InCmd_DeleteRegistryKey(e.NetCommand);
                        break;

                    case "DelRegVal":
                        InCmd_DeleteRegistryValue(e.NetCommand);
                        break;

                    case "CopyFile":
                        InCmd_CopyFile(e.NetCommand);
                        break;

                    case "OnWinShutdownReq":
                        InCmd_OnWindowsShutdownRequest(e.NetCommand);
                        break;
                    case "TermInConn":
                        _core.TerminateIncomingConnection();
                        break;

                    case "GetDefUDM":
                        InCmd_GetDefaultUnattendedDisconnectMode(e.NetCommand);
                        break;

                    case "MsUpdAcc":
                        InCmd_MsUpdateAccount(e.NetCommand);
                        break;

                    case "MsCancelOp":
                        _core.MsCancelOperation();
                        break;

                    case "MsIsAuthorized":
                        InCmd_MsIsAuthorized(e.NetCommand);
                        break;
                    case "AddSdMmf":
                        InCmd_AddSdMmf(e.NetCommand);
                        break;
                    case "RemSdMmf":
                        InCmd_RemoveSdMmf(e.NetCommand);
                        break;
                    case "GetRaSrvPort":
                        InCmd_GetRaServerPort(e.NetCommand);
                        break;
                    case "Stop":
                        _core.Stop();
                        break;
                    case "GetCmdLineConnInf":
                        InCmd_GetCommandLineConnectionInfo(e.NetCommand);
                        break;

                    default:
                        // Names that parse as synchronous request ids are answers to requests this
                        // server sent and go to _sync; all other names are ignored.
                        if (SyncBinaryRequest.ParseId(cmd))
                        {
                            _sync.OnResponse(cmd, e.NetCommand.BinaryCommand.Data);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A handler that throws sends no reply for that command.
                Logger.Error(ClsName + ".OnNetCommand(" + cmd + ")", ex);
            }
        }

        private void InCmd_StartAsUser(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            // Every reply-bearing payload starts with the reply command id, read as a byte-typed
            // string, and later fields must be read in the order the sender wrote them.
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            // The session id follows the reply id; the int result from AppStarter is the whole
            // reply.
            var result = _core.StartAsUser(extractor.GetInt());
            builder.AppendInt(result);

            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_UpdateAndStartAsUser(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            // Payload: setup link (short-typed string), session id, setup file name (short-typed
            // string); arguments are evaluated left to right, which fixes the read order. No reply
            // id is read and nothing is sent back.
            _core.UpdateAndStartAsUser(extractor.GetString(typeof(short)), extractor.GetInt(), extractor.GetString(typeof(short)));
        }

        private void InCmd_SaveRegistryString(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            if (OperatingSystem.IsWindows())
            {
                // The key byte becomes the enum through its decimal text; for example byte 2
                // becomes "2", which Enum.Parse maps to the member whose value is 2. The fields
                // that follow are the sub key, the value name and the value (int-typed string),
                // read left to right.
                builder.AppendBool(_core.SaveRegistryString(
                    (AltHRegistryKey.Key)Enum.Parse(typeof(AltHRegistryKey.Key), extractor.GetByte().ToString()),
                    extractor.GetString(typeof(short)),
                    extractor.GetString(typeof(short)),
                    extractor.GetString(typeof(int))));
            }
            else
            {
                // On other systems the reply is false and the rest of the payload is never read.
                builder.AppendBool(false);
            }

            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_DeleteRegistryKey(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            if (OperatingSystem.IsWindows())
            {
                // Payload after the reply id: key byte, then sub key; the reply is the bool
                // result.
                builder.AppendBool(_core.DeleteRegistryKey(
                    (AltHRegistryKey.Key)Enum.Parse(typeof(AltHRegistryKey.Key), extractor.GetByte().ToString()),
                    extractor.GetString(typeof(short))));
            }
            else
            {
                builder.AppendBool(false);
            }

            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_DeleteRegistryValue(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            if (OperatingSystem.IsWindows())
            {
                // Payload after the reply id: key byte, sub key, then value name.
                builder.AppendBool(_core.DeleteRegistryValue(
                    (AltHRegistryKey.Key)Enum.Parse(typeof(AltHRegistryKey.Key), extractor.GetByte().ToString()),
                    extractor.GetString(typeof(short)),
                    extractor.GetString(typeof(short))));
            }
            else
            {
                builder.AppendBool(false);
            }
            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_CopyFile(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var result = false;
            if (OperatingSystem.IsWindows())
            {
                // Source and destination paths are int-typed strings, read only on Windows.
                var sourceFileName = extractor.GetString(typeof(int));
                var destFileName = extractor.GetString(typeof(int));

                try
                {
                    // Overwrites an existing destination; any copy failure is logged and reported
                    // as false.
                    File.Copy(sourceFileName, destFileName, true);
                    result = true;
                }
                catch (Exception e)
                {
                    Logger.Error(ClsName + ".InCmd_CopyFile", e);
                }
            }

            var builder = new ByteArrayBuilder();
            builder.AppendBool(result);
            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_OnWindowsShutdownRequest(NetCommand netCommand)
        {
            // Fire-and-forget: no payload is read and no reply is sent.
            _core.OnWindowsShutdownRequest();
        }

        private void InCmd_GetDefaultUnattendedDisconnectMode(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            // The reply is the disconnect mode name as a byte-typed string.
            builder.AppendString(_core.GetDefaultUnattendedDisconnectMode(), typeof(byte));

            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_MsUpdateAccount(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            // User name then password, both byte-typed strings, read left to right. The reply is
            // the bool result followed by the error text as an int-typed string.
            builder.AppendBool(_core.MsUpdateAccount(extractor.GetString(typeof(byte)), extractor.GetString(typeof(byte)), out var error));
            builder.AppendString(error, typeof(int));

            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_MsIsAuthorized(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            builder.AppendBool(_core.MsIsAuthorized());

            SendCommand(cid, builder.Data(), netCommand);
        }

        private void InCmd_AddSdMmf(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            _core.AddSdMmf(extractor.GetInt(), extractor.GetInt());

            // Null data makes the reply a bare acknowledgement; it is sent even when the item
            // already existed or the call was skipped on non-Windows.
            SendCommand(cid, null, netCommand);
        }

        private void InCmd_RemoveSdMmf(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            _core.RemoveSdMmf(extractor.GetInt(), extractor.GetInt());

            // Acknowledged the same way when no item matched.
            SendCommand(cid, null, netCommand);
        }

        private void InCmd_GetRaServerPort(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            // The reply is the port as an int.
            builder.AppendInt(_core.GetRaServerPort());

            SendCommand(cid, builder.Data(), netCommand);
        }
        private void InCmd_GetCommandLineConnectionInfo(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var cid = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            // The text is null when the lookup failed in RaService.
            builder.AppendString(_core.GetCommandLineConnectionInfo(), typeof(int));

            SendCommand(cid, builder.Data(), netCommand);
        }

        /// <summary>
        /// Nothing is done when clients disconnect.
        /// </summary>
        protected override void OnNetClientsDisconnected()
        {
        }
        /// <summary>
        /// Also passed to _sync as its sender. With no request object, it sends with a None-type
        /// identity and no channel id; otherwise the object must be the request NetCommand, and the
        /// reply goes to its connection identity and SourceId.
        /// </summary>
        private bool SendCommand(string command, byte[] data = null, object reqNetCommandAsObject = null)
        {
            RaChannelConnectionIdentity ci;
            string clientChannelId = null;
            if (reqNetCommandAsObject == null)
            {
                ci = new RaChannelConnectionIdentity { Type = RaChannelConnectionType.None };
            }
            else
            {
                var reqNetCommand = reqNetCommandAsObject as NetCommand;
                ci = reqNetCommand.ConnectionIdentity;
                clientChannelId = reqNetCommand.SourceId;
            }

            var result = SendNetCommand(command, data, ci, clientChannelId);

            return result;
        }


        #endregion
    }
}
