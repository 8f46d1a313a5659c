using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// This app as a viewer of remote computers: the address book, the computers connected to and
    /// the viewer's settings.
    /// </summary>
    public class ClientConfig
    {
        public RaClientAddressBook ServersAddressBook { get; set; } = new RaClientAddressBook();
        public RaClientServersList ServersList { get; set; } = new RaClientServersList();
        public RaClientServersList ActiveServersList { get; set; } = new RaClientServersList();
        public RaClientServersConfigList ServersConfigList { get; set; } = new RaClientServersConfigList();

        /// <summary>
        /// Where key combinations such as Alt+Tab go while the viewer has the focus; Configured once
        /// the user chose.
        /// </summary>
        public ApplyReservedKeyCombinationsMode ApplyReservedKeyCombinationsMode { get; set; } = ApplyReservedKeyCombinationsMode.RemoteComputer;
        public bool ApplyReservedKeyCombinationsModeConfigured { get; set; }

        public bool ClipboardSharingEnabled { get; set; } = true;
        public bool DragDropFilesEnabled { get; set; } = true;
        public bool ImageStretchEnabled { get; set; } = true;
        public bool FullScreenMode { get; set; }
        public bool DisableVddOffers { get; set; }
        /// <summary>
        /// When the connection rating was last offered; DateTime.MinValue: "do not show" was chosen.
        /// </summary>
        public DateTime? ConnRatingLastAccess { get; set; }

        public bool ConnRatingEnabled() => ConnRatingLastAccess != DateTime.MinValue;

        /// <summary>
        /// The picture settings a new viewer window starts with.
        /// </summary>
        public ScreenViewConfigBase ScreenViewConfig { get; set; } = new ScreenViewConfigBase();
        public ClientAudioConfig AudioConfig { get; set; } = new ClientAudioConfig();
    }

    public class ClientAudioConfig
    {
        /// <summary>
        /// This computer's sound goes to the remote one.
        /// </summary>
        public bool ForwardedSoundOutEnabled { get; set; }
    }

    /// <summary>
    /// The app's own sound: whether a session starts with the remote side's sound on.
    /// </summary>
    public class AudioConfig
    {
        public bool DefaultSoundOutEnabled { get; set; } = true;
    }

    /// <summary>
    /// The session-record player's settings.
    /// </summary>
    public class VideoConfig
    {
        public bool PlayerMuted { get; set; }
        public string PlayerFilesRecentDirectory { get; set; }

        /// <summary>
        /// Record each session from its start: as the viewer, and as the computer viewed.
        /// </summary>
        public bool AutoStartRecorderOnClient { get; set; }
        public bool AutoStartRecorderOnServer { get; set; }
    }

    /// <summary>
    /// The folder a file-transfer pane showed last, per remote computer (and "Local").
    /// </summary>
    public class RaFileTransferDirectory
    {
        public string Id { get; set; }
        public string Directory { get; set; }

        public RaFileTransferDirectory()
        {
        }

        public RaFileTransferDirectory(string id, string directory)
        {
            Id = id;
            Directory = directory;
        }
    }

    public class RaFileTransferDirectories
    {
        public List<RaFileTransferDirectory> Items { get; set; } = new List<RaFileTransferDirectory>();

        public string GetDirectory(string id) =>
            Items.FirstOrDefault(item => string.Equals(item.Id, id, StringComparison.CurrentCultureIgnoreCase))?.Directory;

        public void Update(RaFileTransferDirectory directory)
        {
            Items.RemoveAll(item => string.Equals(item.Id, directory.Id, StringComparison.CurrentCultureIgnoreCase));
            Items.Add(directory);
        }
    }

    public class FileTransferConfig
    {
        public RaFileTransferDirectories LastDirectories { get; set; } = new RaFileTransferDirectories();
    }

    /// <summary>
    /// An answer the viewer keeps for a remote computer: Enabled is the answer, Configured that the
    /// user asked not to be asked again.
    /// </summary>
    public class ConfigPair
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Configured { get; set; }
    }

    /// <summary>
    /// The answers about a remote computer's screen: "Vdd" (keep the virtual display on) and
    /// "ScrRes" (keep the changed screen resolution).
    /// </summary>
    public class RaClientScreenConfig
    {
        public const string ScreenResolutionPair = "ScrRes";

        public List<ConfigPair> Pairs { get; set; } = new List<ConfigPair>();

        /// <summary>
        /// The pair of that name, added (not configured) when there is none.
        /// </summary>
        public ConfigPair GetConfigPair(string name)
        {
            var pair = Pairs.FirstOrDefault(p => p.Name == name);
            if (pair == null)
                Pairs.Add(pair = new ConfigPair { Name = name });
            return pair;
        }

        public void SetConfigPair(ConfigPair pair)
        {
            Pairs.RemoveAll(p => p.Name == pair.Name);
            Pairs.Add(pair);
        }
    }

    /// <summary>
    /// The settings kept per remote computer.
    /// </summary>
    public class RaClientServerConfigItem
    {
        public string Id { get; set; }
        public RaClientScreenConfig ScreenConfig { get; set; } = new RaClientScreenConfig();
    }

    public class RaClientServersConfigList
    {
        public List<RaClientServerConfigItem> Items { get; set; } = new List<RaClientServerConfigItem>();

        public RaClientServerConfigItem GetItem(string id) =>
            Items.FirstOrDefault(item => string.Equals(item.Id, id, StringComparison.CurrentCultureIgnoreCase));

        /// <summary>
        /// The computer's item, added when there is none.
        /// </summary>
        public RaClientServerConfigItem SaveItem(string id)
        {
            var item = GetItem(id);
            if (item == null)
                Items.Add(item = new RaClientServerConfigItem { Id = id });
            return item;
        }

        public RaClientServerConfigItem SaveItem(string id, ConfigPair pair)
        {
            var item = SaveItem(id);
            item.ScreenConfig.SetConfigPair(pair);
            return item;
        }

        /// <summary>
        /// Forgets, for every computer, whether a changed screen resolution is kept.
        /// </summary>
        public void ClearResolutionsConfig()
        {
            foreach (var item in Items)
                item.ScreenConfig.Pairs.RemoveAll(p => p.Name == RaClientScreenConfig.ScreenResolutionPair);
        }
    }

    public enum ApplyReservedKeyCombinationsMode
    {
        RemoteComputer,
        LocalComputer,
        None
    }

    public static class ApplyReservedKeyCombinationsModes
    {
        public static string GetDsc(ApplyReservedKeyCombinationsMode mode) => mode switch
        {
            ApplyReservedKeyCombinationsMode.RemoteComputer => "On the remote computer",
            ApplyReservedKeyCombinationsMode.LocalComputer => "On this computer",
            _ => "Nowhere"
        };
    }

    public enum ProxyServerConfigMode
    {
        None,
        AutoDetect,
        Manual
    }

    /// <summary>
    /// How the app reaches the internet: directly, through the system's proxy, or through the one
    /// given here.
    /// </summary>
    public class NetworkConfig
    {
        public ProxyServerConfigMode ProxyServerConfigMode { get; set; } = ProxyServerConfigMode.AutoDetect;
        public string ProxyServerHost { get; set; }
        public string ProxyServerPort { get; set; }
        public bool ProxyServerUseBasicAuth { get; set; }
        public string ProxyServerUserName { get; set; }
        public string ProxyServerPassword { get; set; }
    }

    /// <summary>
    /// The colours the user chose: the viewer's and the player's background, and the colour
    /// dialog's custom colours.
    /// </summary>
    public static class RaPersonalizationConfig
    {
        /// <summary>
        /// The background around the remote screen (COLORREF, black) until the user picks one.
        /// </summary>
        public const int DefaultClientAreaBackColor = 0;
    }

    public class PersonalizationConfig
    {
        public int RdwBackColor { get; set; }
        public int VideoPlayerBackColor { get; set; }
        public int[] CustomColors { get; set; } = new int[16];
    }

    /// <summary>
    /// Where a window was left (by its name), so that it opens there again.
    /// </summary>
    public class WindowConfig
    {
        public string Name { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsMaximized { get; set; }
        public bool Topmost { get; set; }
        public bool OrientationVertical { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsPinned { get; set; }
    }
}
