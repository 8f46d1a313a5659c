/*
 * Holds one client's session flags, identity and join mode. Initialize resets the state for a name
 * and hardware id, and GetDisplayName picks the best available label.
 */
namespace Abstractions;

public class ClientSession
{
    /// <summary>
    /// These flags default to false. Initialize resets all of them except UseProviderName and
    /// IsUnattended.
    /// </summary>
    public bool UseProviderName, IsJoined, IsLocked, IsActive;
    public bool IsPaused;
    public bool IsUnattended;

    private string clientName;

    public GalroLio.Common.SysCmdApplication CommandApp;

    /// <summary>
    /// RCD 'unique ID'.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public string ClientName  {
        get {
            return this.clientName;
        }

        private set {
            this.clientName = value;
        }
    }
    /// <summary>
    /// Starts at -1, and Initialize does not reset it.
    /// </summary>
    public int LastSessionId = -1;
    public GalroLio.Common.SioClientIdentity Identity;
    public GalroLio.Common.UnattendedJoinSessionMode JoinSessionMode = new GalroLio.Common.UnattendedJoinSessionMode();

    public void Initialize(string name, string hardwareId)
    {
        this.ClientName = name;

        // Each call builds a new identity that holds only the hardware id, replacing any earlier
        // one.
        this.Identity = new GalroLio.Common.SioClientIdentity(false /*createSystemInfo*/) {
            CbLabUserIdentity = new GalroLio.Common.CbLabUserIdentity(false) {
                HardwareId = hardwareId
            }
        };

        this.IsJoined = false;
        this.IsPaused = false;
        this.IsLocked = false;
        this.IsActive = false;
        // The join mode is refreshed from the current server config on every Initialize.
        this.JoinSessionMode.Update(false, GalroLio.Common.RaConfig.Instance.ServerConfig.JoinSessionMode);
    }

	/// <summary>
	/// The most user-friendly name.
	/// </summary>
	public string GetDisplayName()
    {
		string computerName = string.Empty;
		string providerName = null;
		
		// ProviderInfo is checked only inside this block, so when Identity or SystemInfo is null
		// the result is an empty string.
		if ((this.Identity != null) && (this.Identity.SystemInfo != null))
        {
			computerName = this.Identity.SystemInfo.ComputerName;
			if ((this.UseProviderName)
					&& (this.Identity.ProviderInfo != null))
            {
				providerName = this.Identity.ProviderInfo.DisplayClientName();
            }

		}
		
		// The provider name wins whenever it is non-empty. For example, if UseProviderName is true
		// but DisplayClientName returns "", the computer name is returned instead.
		if (string.IsNullOrEmpty(providerName))
        {
			return computerName;
		}
		else
        {
			return providerName;
		}
	}
}
