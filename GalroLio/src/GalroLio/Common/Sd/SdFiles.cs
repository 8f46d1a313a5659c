using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;
using Newtonsoft.Json;

namespace GalroLio.Common.Sd
{
    /// <summary>
    /// The items that the per-session screen helpers (Sd) leave: on Windows their port, elsewhere
    /// their session, process, mode and socket file name (MacData).
    /// </summary>
    public class SdFiles : BufferFile
    {
        public class MacData
        {
            public int SessionId;
            public int ProcessId;
            public bool SecureMode;
            public string UnixFileName;
        }

        public static SdFiles Instance { get; } = new SdFiles();

        private readonly Dictionary<string, SdChannelClient> _channels = new Dictionary<string, SdChannelClient>();

        private SdFiles() : base(Path.Combine(RaFolders.SdPath(), "files"))
        {
        }

        public static string NewUnixFileName() => "sd-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public static Dictionary<string, string> ToDict(MacData data) => new Dictionary<string, string>
        {
            [nameof(MacData.SessionId)] = data.SessionId.ToString(),
            [nameof(MacData.ProcessId)] = data.ProcessId.ToString(),
            [nameof(MacData.SecureMode)] = data.SecureMode.ToString(),
            [nameof(MacData.UnixFileName)] = data.UnixFileName
        };

        public static MacData FromDict(Dictionary<string, string> dict) => new MacData
        {
            SessionId = int.Parse(dict[nameof(MacData.SessionId)]),
            ProcessId = int.Parse(dict[nameof(MacData.ProcessId)]),
            SecureMode = bool.Parse(dict[nameof(MacData.SecureMode)]),
            UnixFileName = dict[nameof(MacData.UnixFileName)]
        };

        /// <summary>
        /// The items of the helpers that run; unreadable items are skipped.
        /// </summary>
        public List<MacData> GetSessionsData()
        {
            var result = new List<MacData>();
            foreach (var item in Enumerate())
            {
                try
                {
                    var data = FromDict(GetResult(item));
                    if (ProcessIsRunning(data.ProcessId))
                        result.Add(data);
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is FormatException || e is KeyNotFoundException)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the session's helper reports its session locked; false when no helper answers.
        /// </summary>
        public bool IsSessionLocked(int sessionId, out MacData data)
        {
            data = GetSessionsData().FirstOrDefault(item => item.SessionId == sessionId);
            return data != null && IsProcessSessionLocked(data.ProcessId, out var locked) && locked;
        }

        /// <summary>
        /// Asks the helper process over its channel (IN-S-UNLCK-REQ) whether its session is locked;
        /// false when it can't be asked.
        /// </summary>
        public bool IsProcessSessionLocked(int processId, out bool locked)
        {
            locked = false;
            var reply = Request(processId, "IN-S-UNLCK-REQ");
            if (reply == null)
                return false;
            try
            {
                locked = !new ByteArrayExtractor(reply).GetBool();
                return true;
            }
            catch (EndOfStreamException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a command to the helper process over its channel; false when it can't be reached.
        /// </summary>
        public bool Send(int processId, string command, byte[] data = null) => Channel(processId)?.SendNetCommand(command, data) == true;

        /// <summary>
        /// A request whose only data is its reply command; the reply's data, or null when it isn't
        /// answered.
        /// </summary>
        public byte[] Request(int processId, string command)
        {
            try
            {
                return Channel(processId)?.Requests.ExecuteRequest(command, 5000);
            }
            catch (SyncBinaryRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// One connection to each helper, opened on first use and kept while the helper runs: a
        /// helper ends when its last client leaves. Null when the helper can't be reached.
        /// </summary>
        private SdChannelClient Channel(int processId)
        {
            var data = GetSessionsData().FirstOrDefault(item => item.ProcessId == processId);
            if (data == null)
                return null;
            lock (_channels)
            {
                if (!_channels.TryGetValue(data.UnixFileName, out var client))
                    _channels[data.UnixFileName] = client = new SdChannelClient();
                return client.NetConnect(Path.Combine(RaFolders.SdPath(), data.UnixFileName)) ? client : null;
            }
        }

        private class SdChannelClient : RaNetClientLocalBase
        {
            public readonly SyncBinaryRequests Requests;

            public SdChannelClient() : base(new RaChannelConnectionIdentity(RaChannelConnectionType.Local), nameof(SdFiles))
            {
                Requests = new SyncBinaryRequests(ClsName, (command, data, request) => SendNetCommand(command, data));
            }

            protected override void OnNetCommand(object sender, NetCommandEventArgs e)
            {
                Requests.OnResponse(e.NetCommand.BinaryCommand.Command, e.NetCommand.BinaryCommand.Data);
            }
        }
    }
}
