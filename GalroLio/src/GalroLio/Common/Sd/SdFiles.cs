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
            var data = GetSessionsData().FirstOrDefault(item => item.ProcessId == processId);
            if (data == null)
                return false;

            var client = new SdChannelClient();
            try
            {
                if (!client.NetConnect(Path.Combine(RaFolders.SdPath(), data.UnixFileName)))
                    return false;
                var reply = client.Requests.ExecuteRequest("IN-S-UNLCK-REQ", 5000);
                locked = !new ByteArrayExtractor(reply).GetBool();
                return true;
            }
            catch (Exception e) when (e is SyncBinaryRequestException || e is EndOfStreamException)
            {
                return false;
            }
            finally
            {
                client.NetDisconnect();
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
