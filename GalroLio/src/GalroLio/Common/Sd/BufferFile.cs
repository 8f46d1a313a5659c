using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GalroLio.CommonHelpers;
using Newtonsoft.Json;

namespace GalroLio.Common.Sd
{
    /// <summary>
    /// A folder where each process of a kind leaves what others need to reach it (a port, a socket
    /// file name): one item per process, named by its process id, holding name/value pairs as JSON.
    /// </summary>
    public class BufferFile
    {
        private readonly string _folder;

        protected BufferFile(string folder)
        {
            _folder = folder;
        }

        public List<string> Enumerate()
        {
            if (!Directory.Exists(_folder))
                return new List<string>();
            return Directory.GetFiles(_folder).Select(Path.GetFileName).Where(name => int.TryParse(name, out _)).ToList();
        }

        public Dictionary<string, string> GetResult(string itemName) =>
            JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(_folder, itemName)));

        /// <summary>
        /// This process's item.
        /// </summary>
        public void SetResult(Dictionary<string, string> result)
        {
            Directory.CreateDirectory(_folder);
            var file = Path.Combine(_folder, Environment.ProcessId.ToString());
            File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(result));
            File.Move(file + ".tmp", file, true);
        }

        public void SetPort(int port) => SetResult(new Dictionary<string, string> { ["Port"] = port.ToString() });

        /// <summary>
        /// The port left by a running process; 0 when there is none.
        /// </summary>
        public int GetPort()
        {
            foreach (var item in Enumerate())
            {
                try
                {
                    if (ProcessIsRunning(int.Parse(item)) && GetResult(item).TryGetValue("Port", out var port))
                        return int.Parse(port);
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is FormatException)
                {
                }
            }
            return 0;
        }

        public void Clear(int processId) => File.Delete(Path.Combine(_folder, processId.ToString()));

        public void ClearAll()
        {
            foreach (var item in Enumerate())
                Clear(int.Parse(item));
        }

        protected static bool ProcessIsRunning(int pid) => pid.IsRunning();
    }
}
