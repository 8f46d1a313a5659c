using System;
using System.IO;
using System.Linq;
using GalroLio.Server;

namespace GalroLio.Common
{
    /// <summary>
    /// What the app was started (or asked later) to do at once: join an invitation or meeting,
    /// connect to a server, play a record. A parameter is used once.
    /// </summary>
    public abstract class StartWithParameter
    {
        public enum StartMode
        {
            Gui,
            Client,
            QuickSupport
        }

        public StartMode Mode = StartMode.Gui;
        public bool Initialized { get; protected set; }
        public bool Used;

        public bool ToBeUsed() => Initialized && !Used;

        public abstract void InitFromString(string text);

        public virtual void Clear()
        {
            Initialized = false;
            Used = false;
            Mode = StartMode.Gui;
        }

        /// <summary>
        /// The app's command line: "/server:id /rsakey:key /access:args" (StartWithSpecifiedServer),
        /// a record file (StartWithVideoFile) or an invitation link or id (StartWithInvitation).
        /// </summary>
        public static void InitFromCommandLine(string[] args)
        {
            if (args == null || args.Length == 0)
                return;
            if (args.Any(a => a.StartsWith("/server:", StringComparison.OrdinalIgnoreCase)))
                StartWithSpecifiedServer.Instance.InitFromCommandLineArgs(args);
            else if (File.Exists(args[0]))
                StartWithVideoFile.Instance.InitFromString(args[0]);
            else
                StartWithInvitation.Instance.InitFromString(args[0]);
        }
    }

    /// <summary>
    /// An invitation or meeting to join; the engine resolves its id to the server it leads to.
    /// </summary>
    public class StartWithInvitation : StartWithParameter
    {
        public static StartWithInvitation Instance { get; } = new StartWithInvitation();

        public InvitationType Type;
        public string InvitationId;
        public string ServerId;
        public RaSystemInfo ServerSystemInfo;

        /// <summary>
        /// Given but not yet resolved to its server.
        /// </summary>
        public bool ResolveRequired => ToBeUsed() && string.IsNullOrEmpty(ServerId);

        /// <summary>
        /// A link or id of an invitation or a meeting (in meeting mode also a server's id).
        /// </summary>
        public override void InitFromString(string text)
        {
            Clear();
            InvitationId = Invitation.ExtractIdFromLink(text);
            Type = Invitation.IsMeetingId(InvitationId) ? InvitationType.Meeting : InvitationType.Peer;
            Initialized = Invitation.IsInvitationId(InvitationId) || Invitation.IsMeetingId(InvitationId) || RaServerConfig.IsValidId(InvitationId);
        }

        public override void Clear()
        {
            base.Clear();
            InvitationId = null;
            ServerId = null;
            ServerSystemInfo = null;
        }
    }

    /// <summary>
    /// A session record to play.
    /// </summary>
    public class StartWithVideoFile
    {
        public static StartWithVideoFile Instance { get; } = new StartWithVideoFile();

        public string RecordedFileName;
        public bool ToBeUsed;

        public void InitFromString(string fileName)
        {
            RecordedFileName = fileName;
            ToBeUsed = !string.IsNullOrEmpty(fileName);
        }
    }
}
