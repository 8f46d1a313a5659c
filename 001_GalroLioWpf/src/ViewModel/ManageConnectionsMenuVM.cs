using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalroLio.Client;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The incoming window's menu of connections: start a new one, switch roles with the client, or
    /// bring one of this app's own sessions to the front.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ManageConnectionsMenuVM
    {
        public Action StartNewConnection { get; set; }
        public Action SwitchRoles { get; set; }
        public Action<string> ActivateConnectionWindow { get; set; }

        public ObservableCollection<MenuItemVM> MenuItemsSource { get; } = new ObservableCollection<MenuItemVM>();

        /// <summary>
        /// activeClientId marks the session whose window is in front (none: null).
        /// </summary>
        public void Init(IEnumerable<OutgoingConnection> outgoingConnections, string activeClientId, bool outgoingConnectionsEnabled, bool switchRolesEnabled)
        {
            MenuItemsSource.Clear();
            foreach (var connection in outgoingConnections ?? Enumerable.Empty<OutgoingConnection>())
            {
                var clientId = connection.ClientId;
                MenuItemsSource.Add(new MenuItemVM(connection.DisplayComputerName(), new CustomCommand(p => ActivateConnectionWindow?.Invoke(clientId)))
                {
                    IsChecked = clientId == activeClientId
                });
            }
            if (outgoingConnectionsEnabled)
                MenuItemsSource.Add(new MenuItemVM(Resources.strStartNewOutConnection, new CustomCommand(p => StartNewConnection?.Invoke())));
            if (switchRolesEnabled)
                MenuItemsSource.Add(new MenuItemVM(Resources.mnuSwitchRoles, new CustomCommand(p => SwitchRoles?.Invoke())));
        }

        public class MenuItemVM
        {
            public MenuItemVM(string header, CustomCommand command)
            {
                Header = header;
                Command = command;
            }

            public string Header { get; }
            public CustomCommand Command { get; }
            public bool IsChecked { get; set; }
        }
    }
}
