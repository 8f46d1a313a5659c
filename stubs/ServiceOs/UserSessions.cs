// Stand-in for the macOS utmpx reader (getutxent) that lists the users logged on at the console.
// Here it reads the same records from this machine's utmp file (glibc layout, 384-byte records)
// and keeps the user processes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GalroLio.MacOsApi
{
    public static class UserSessions
    {
        private const string UtmpFile = "/var/run/utmp";
        private const int RecordSize = 384;
        private const short UserProcess = 7;

        public class UtmpxEntryDecoded
        {
            public string User;
            public string Line;
            public uint Pid;
        }

        public static List<UtmpxEntryDecoded> EnumSessions()
        {
            var result = new List<UtmpxEntryDecoded>();
            if (!File.Exists(UtmpFile)) return result;
            var data = File.ReadAllBytes(UtmpFile);
            for (var offset = 0; offset + RecordSize <= data.Length; offset += RecordSize)
            {
                if (BitConverter.ToInt16(data, offset) != UserProcess) continue;
                result.Add(new UtmpxEntryDecoded
                {
                    Pid = (uint)BitConverter.ToInt32(data, offset + 4),
                    Line = Text(data, offset + 8, 32),
                    User = Text(data, offset + 44, 32)
                });
            }
            return result;
        }

        private static string Text(byte[] data, int offset, int size)
        {
            var end = Array.IndexOf(data, (byte)0, offset, size);
            return Encoding.UTF8.GetString(data, offset, (end < 0 ? offset + size : end) - offset);
        }
    }
}
