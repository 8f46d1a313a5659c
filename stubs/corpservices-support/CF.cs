// Stand-in for the support library's machine facts and web call (obfuscated namespace C) that 005's
// licence activation calls (AbstractLicenseActivation: the OS name, the disk ids and processor sockets
// of an activation request, the trial's confirmation address). That library is not in the tree; here
// the facts come from .NET and Linux (/dev/disk/by-id, /proc/cpuinfo) and the call is a plain HTTP GET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace C
{
    /// <summary>
    /// The support library's entry points used by licence activation: C() gives the machine facts
    /// sent with an activation request, f() calls a web address.
    /// </summary>
    public static class CF
    {
        private static readonly MachineFacts _facts = new MachineFacts();
        private static readonly WebCall _web = new WebCall();

        public static MachineFacts C()
        {
            return _facts;
        }

        public static WebCall f()
        {
            return _web;
        }
    }

    public class MachineFacts
    {
        /// <summary>
        /// The operating system's name and version.
        /// </summary>
        public string A()
        {
            return RuntimeInformation.OSDescription;
        }

        /// <summary>
        /// The ids of the fixed disks, where the system lists them (/dev/disk/by-id).
        /// </summary>
        public IEnumerable<string> C()
        {
            const string byId = "/dev/disk/by-id";
            if (!Directory.Exists(byId))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetFiles(byId).Select(Path.GetFileName).Where(n => !n.Contains("-part")).OrderBy(n => n);
        }

        /// <summary>
        /// The processor sockets: the distinct "physical id" values of /proc/cpuinfo, one when the
        /// system doesn't tell.
        /// </summary>
        public IList<string> D()
        {
            var ids = File.Exists("/proc/cpuinfo")
                ? File.ReadLines("/proc/cpuinfo").Where(l => l.StartsWith("physical id")).Select(l => l.Split(':')[1].Trim()).Distinct().ToList()
                : new List<string>();
            return ids.Count > 0 ? ids : new List<string> { "0" };
        }

        /// <summary>
        /// Whether the operating system is a server edition (asked on Windows only).
        /// </summary>
        public bool b()
        {
            return RuntimeInformation.OSDescription.Contains("Server", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class WebCall
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Requests the address. With wait false the call returns at once and the answer is
        /// dropped.
        /// </summary>
        public void A(string url, bool wait)
        {
            Task<HttpResponseMessage> call = _client.GetAsync(url);
            if (wait)
            {
                call.GetAwaiter().GetResult().Dispose();
            }
        }
    }
}
