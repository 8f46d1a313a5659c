namespace GalroLio.DirectConnection
{
    /// <summary>
    /// Who is at the other end of a local channel.
    /// </summary>
    public enum RaChannelConnectionType : byte
    {
        None,
        Local,
        ServiceInternal,
        ServiceOnMacOs,
        MacApp
    }

    /// <summary>
    /// A client names its type (and an id, such as its process id) when it connects; a server sends
    /// to the clients that match.
    /// </summary>
    public class RaChannelConnectionIdentity
    {
        public RaChannelConnectionType Type { get; set; }
        public string Id { get; set; }

        public RaChannelConnectionIdentity()
        {
        }

        public RaChannelConnectionIdentity(RaChannelConnectionType type, string id = null)
        {
            Type = type;
            Id = id;
        }

        /// <summary>
        /// None matches every client; otherwise the type must match, and the id too when one is given.
        /// </summary>
        public bool Matches(RaChannelConnectionIdentity client) =>
            Type == RaChannelConnectionType.None ||
            (client.Type == Type && (Id == null || Id == client.Id));

        public override string ToString() => Id == null ? Type.ToString() : $"{Type}:{Id}";
    }
}
