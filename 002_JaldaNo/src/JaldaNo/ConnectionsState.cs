using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GalroLio.Common;
using GalroLio.CommonHelpers;

namespace JaldaNo
{
    /// <summary>
    /// The connections the service knows of: the app's named events (incoming or outgoing
    /// connections exist, the app registered the server itself) and the unattended clients and
    /// managed invoke tokens of this service.
    /// </summary>
    public class ConnectionsState
    {
        public static ConnectionsState Instance { get; } = new ConnectionsState();

        public readonly UnattendedState Unattended = new UnattendedState();

        public static string InConnectionsExistEventName() => RaConfigStatic.ProductFamily + "-in-connections-exist";

        public static string OutConnectionsExistEventName() => RaConfigStatic.ProductFamily + "-out-connections-exist";

        public static string ServerRegisteredByAppEventName() => RaConfigStatic.ProductFamily + "-server-registered-by-app";

        public bool IsSetServerRegisteredByAppEvent() => CommonOsObjects.Sync.IsSyncEventSet(ServerRegisteredByAppEventName());

        public void OnServiceStop()
        {
            Unattended.ConfirmedClients.Clear();
            Unattended.MsInvokeTokens.Clear();
        }

        public class UnattendedState
        {
            /// <summary>
            /// Clients whose unattended access was confirmed.
            /// </summary>
            public readonly List<string> ConfirmedClients = new List<string>();

            public readonly MsInvokeTokensList MsInvokeTokens = new MsInvokeTokensList();
        }

        /// <summary>
        /// Tokens the service issues for managed access requests; a client must bring one back within
        /// TokenLifetime.
        /// </summary>
        public class MsInvokeTokensList
        {
            public static readonly TimeSpan TokenLifetime = TimeSpan.FromMinutes(5);

            private readonly ConcurrentDictionary<string, (ProviderConfig Config, DateTime Issued)> _tokens =
                new ConcurrentDictionary<string, (ProviderConfig, DateTime)>();

            public string AddNew(ProviderConfig config)
            {
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = (config, DateTime.UtcNow);
                return token;
            }

            /// <summary>
            /// The configuration issued with a token that is known and not expired; null otherwise.
            /// </summary>
            public ProviderConfig Validate(string token)
            {
                if (token == null || !_tokens.TryGetValue(token, out var item))
                    return null;
                return DateTime.UtcNow - item.Issued <= TokenLifetime ? item.Config : null;
            }

            internal void Clear() => _tokens.Clear();
        }
    }
}
