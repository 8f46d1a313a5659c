/*
 * Tracks incoming client connections and reuses an entry whose client id or hardware id matches,
 * so a reconnecting client keeps one record. Start resets per-session login state on reuse. Fields
 * it does not touch, such as IsManaged, CommandLineMode and EncryptionKeyIndex, keep their earlier
 * values. BriefInfo prefers the provider display name for managed clients and falls back to the
 * computer name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GalroLio.Common;

namespace JaldaNo
{
    public class ServiceIncomingConnection
    {
        /// <summary>
        /// Excluded from XML serialization; only Start assigns it.
        /// </summary>
        [XmlIgnore]
        public string ClientId { get; private set; }
        
        /// <summary>
        /// -1 until something assigns it; Start does not reset it.
        /// </summary>
        public int EncryptionKeyIndex = -1;

        public SioClientIdentity ClientIdentity;
        public bool IsManaged;
        public bool CustomPasswordEntered;
        public bool Code2FaEntered;
        public bool LoggedIn;
        public bool IsActive;
        public bool CommandLineMode;
        public SysCmdApplication SysCmdApplication;
        public UnattendedJoinSessionMode JoinSessionMode = new UnattendedJoinSessionMode();

        /// <summary>
        /// Replaces the identity with a fresh one that sets only the hardware id, clears the login
        /// and active flags, and refreshes the join mode from the current server config.
        /// </summary>
        public void Start(string clientId, string hardwareId)
        {
            ClientId = clientId;
            
            ClientIdentity = new SioClientIdentity {MibeLorUserIdentity = new MibeLorUserIdentity {HardwareId = hardwareId}};
            CustomPasswordEntered = false;
            Code2FaEntered = false;
            LoggedIn = false;
            IsActive = false;
            
            JoinSessionMode.Update(false, RaConfig.Instance.ServerConfig.JoinSessionMode);
        }

        /// <summary>
        /// Example: managed with display name "X" gives "X"; not managed gives ComputerName; no
        /// identity or SystemInfo gives an empty string.
        /// </summary>
        public string BriefInfo
        {
            get
            {
                var name = string.Empty;
                string managedName = null;

                if (ClientIdentity != null && ClientIdentity.SystemInfo != null)
                {
                    name = ClientIdentity.SystemInfo.ComputerName;
                    if (IsManaged && ClientIdentity.ProviderInfo != null)
                        managedName = ClientIdentity.ProviderInfo.DisplayClientName();
                }

                return string.IsNullOrEmpty(managedName) ? name : managedName;
            }
        }
    }

    public class ServiceIncomingConnections
    {
        readonly List<ServiceIncomingConnection> _connections = new List<ServiceIncomingConnection>();

        /// <summary>
        /// Looks up by client id first, then by hardware id, and appends a new entry only if
        /// neither matches.
        /// </summary>
        public ServiceIncomingConnection StartNew(string clientId, string hardwareId)
        {
            ServiceIncomingConnection item = GetByClientId(clientId) ?? GetByHardwareId(hardwareId);
            
            if (item == null)
            {
                item = new ServiceIncomingConnection();
                _connections.Add(item);
            }
            
            item.Start(clientId, hardwareId);
            
            return item;
        }

        public ServiceIncomingConnection GetByClientId(string clientId)
        {
            return _connections.FirstOrDefault(item => item.ClientId == clientId);
        }

        ServiceIncomingConnection GetByHardwareId(string hardwareId)
        {
            // A null or empty hardware id never matches, and neither do entries that have none, so
            // such clients are not merged.
            return string.IsNullOrEmpty(hardwareId) ? null : _connections.FirstOrDefault(item => item.ClientIdentity != null && item.ClientIdentity.MibeLorUserIdentity != null && !string.IsNullOrEmpty(item.ClientIdentity.MibeLorUserIdentity.HardwareId) && item.ClientIdentity.MibeLorUserIdentity.HardwareId == hardwareId);
        }

        public ServiceIncomingConnection GetActive()
        {
            // Returns the first entry with IsActive set, or null.
            return _connections.FirstOrDefault(item => item.IsActive);
        }

        public List<ServiceIncomingConnection> GetAll()
        {
            // Returns the internal list itself, not a copy, so callers see and can change stored
            // connections.
            return _connections;
        }

        public void Remove(ServiceIncomingConnection incomingConnection)
        {
            if (incomingConnection != null)
                _connections.Remove(incomingConnection);
        }

        public bool Exist => _connections.Count > 0;

        public void Terminate(string clientId)
        {
            // A null or empty id clears every connection; otherwise only the matching entry is
            // removed, and nothing happens if none matches.
            if (string.IsNullOrEmpty(clientId))
            {
                _connections.Clear();
                return;
            }
            
            Remove(GetByClientId(clientId));
        }
    }
}
