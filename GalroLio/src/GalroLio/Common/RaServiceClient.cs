using System;
using System.IO;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;

namespace GalroLio.Common
{
    /// <summary>
    /// The app's side of the service's srv-m channel. Requests carry a reply id first and wait for
    /// the answer named by it.
    /// </summary>
    public class RaServiceClient : RaNetClientLocalBase
    {
        /// <summary>
        /// Set in the service process itself.
        /// </summary>
        public static bool ServiceContext;
        public static DateTime ServiceStartupTime;

        public const int RequestTimeoutMs = 10000;

        private static readonly object InstanceLock = new object();
        private static RaServiceClient _instance;
        private readonly SyncBinaryRequests _sync;

        public static RaServiceClient Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    return _instance ??= new RaServiceClient();
                }
            }
        }

        private RaServiceClient() : base(new RaChannelConnectionIdentity(RaChannelConnectionType.Local, Environment.ProcessId.ToString()), nameof(RaServiceClient))
        {
            _sync = new SyncBinaryRequests(ClsName, (command, data, request) => SendNetCommand(command, data));
        }

        /// <summary>
        /// Whether the service has started: its started event is set.
        /// </summary>
        public static bool ServiceIsRunning() => CommonOsObjects.Sync.IsSyncEventSet(RaConfigStatic.ServiceStartedEventName);

        /// <summary>
        /// Connects to srv-m when not connected.
        /// </summary>
        public bool Idle() =>
            NetConnected || NetConnect(Path.Combine(RaFolders.ServicePath(), "srv-m"), OperatingSystem.IsWindows() ? ServiceFiles.Instance.GetPort() : 0);

        /// <summary>
        /// Sends command with a new reply id before args, and returns the reply's data.
        /// SyncBinaryRequestException when not connected or without a reply in time.
        /// </summary>
        public byte[] ExecuteRequest(string command, byte[] args = null, int timeoutMs = RequestTimeoutMs)
        {
            Idle();
            var id = SyncBinaryRequest.GetNewId();
            var builder = new ByteArrayBuilder();
            builder.AppendString(id, typeof(byte));
            var head = builder.Data();
            var data = new byte[head.Length + (args?.Length ?? 0)];
            head.CopyTo(data, 0);
            args?.CopyTo(data, head.Length);
            return _sync.ExecuteRequest(command, id, data, timeoutMs);
        }

        public bool MsIsAuthorized() => new ByteArrayExtractor(ExecuteRequest("MsIsAuthorized")).GetBool();

        /// <summary>
        /// The service signs in to the managed system with this account; false with the error.
        /// </summary>
        public bool MsUpdateAccount(string login, string password, out string error)
        {
            var args = new ByteArrayBuilder();
            args.AppendString(login, typeof(byte));
            args.AppendString(password, typeof(byte));
            var reply = new ByteArrayExtractor(ExecuteRequest("MsUpdAcc", args.Data()));
            var result = reply.GetBool();
            error = reply.GetString(typeof(int));
            return result;
        }

        public void OnWindowsShutdownRequest()
        {
            Idle();
            SendNetCommand("OnWinShutdownReq");
        }

        public void StopService()
        {
            Idle();
            SendNetCommand("Stop");
        }

        /// <summary>
        /// The service downloads the setup, runs it and starts the app in this session again.
        /// </summary>
        public void UpdateAndStartAsUser(string sourceUrl, string setupFileName)
        {
            Idle();
            var builder = new ByteArrayBuilder();
            builder.AppendString(sourceUrl, typeof(short));
            builder.AppendInt(CommonOsObjects.App.CurrentSessionId);
            builder.AppendString(setupFileName, typeof(short));
            SendNetCommand("UpdAndStartAsUsr", builder.Data());
        }

        protected override void OnNetCommand(object sender, NetCommandEventArgs e)
        {
            var command = e.NetCommand.BinaryCommand.Command;
            if (SyncBinaryRequest.ParseId(command))
                _sync.OnResponse(command, e.NetCommand.BinaryCommand.Data);
        }

        protected override void OnNetDisconnected()
        {
            _sync.Cancel();
        }

        public static void Dispose()
        {
            lock (InstanceLock)
            {
                _instance?.NetDisconnect();
                _instance = null;
            }
        }
    }
}
