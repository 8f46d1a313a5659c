using System.Collections.Generic;
using System.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// What the main window keeps of its incoming side: the invitations handed out and how the
    /// last clients were let in.
    /// </summary>
    public partial class RaServerConfig
    {
        public RaInvitationsConfigList LastInvitationsList { get; set; } = new RaInvitationsConfigList();
        public RaServerConnectionsList LastConnectionsList { get; set; } = new RaServerConnectionsList();
    }

    /// <summary>
    /// By the client machine's hardware id: whether it was last let in to one window only (a
    /// reconnect of such a client is confirmed again).
    /// </summary>
    public class RaServerConnectionsList
    {
        public List<Item> Items { get; set; } = new List<Item>();

        public bool IsSelectedWindowMode(string hardwareId) =>
            Items.Any(item => item.HardwareId == hardwareId && item.SelectedWindowMode);

        public void Set(string hardwareId, bool selectedWindowMode)
        {
            if (string.IsNullOrEmpty(hardwareId))
                return;
            Items.RemoveAll(item => item.HardwareId == hardwareId);
            Items.Add(new Item { HardwareId = hardwareId, SelectedWindowMode = selectedWindowMode });
        }

        public class Item
        {
            public string HardwareId { get; set; }
            public bool SelectedWindowMode { get; set; }
        }
    }
}
