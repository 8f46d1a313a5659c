/*
 * Describes one computer for registration with a provider. It carries identifiers, build data,
 * user profiles, supported remote protocols, VM type and identity, RemoteActivate state, and
 * antivirus entries.
 */
using System;
using System.Reflection;
using GalroLio.CommonHelpers.SystemInfo;
using Antiviruses = GalroLio.CommonHelpers.SystemInfo.Antiviruses;



namespace GalroLio.CorpServices.Mbs
{
	/// <summary>
	/// Represents message for registration provider.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class RegisterMsg
	{
		public override string ToString()
        {
            // For example, ComputerName "PC1", BuildType "X" and version "1.0" give "RegisterMsg
            // PC1(X) 1.0". Null values appear as empty text.
            return $"RegisterMsg {this.ComputerName}({this.BuildType}) {this.BackupBuildVersion}";
        }

		/// <summary>
		/// Gets\sets ProviderId.
		/// </summary>
		public Guid providerId { get; set; }

		public string hardwareId { get; set; }

		public string applicationID { get; set; }

		public string ComputerName { get; set; }

		public string BuildType { get; set; }

		public string BackupBuildVersion { get; set; }

		public bool CommonUserMode { get; set; }

		/// <summary>
		/// Each entry pairs a user login with a profile name.
		/// </summary>
		public ProfileDataMsg[] ProfilesSettings { get; set; }

		public string Description { get; set; }

		public string[] SupportedRemoteProtocols { get; set; }

		public VMInstanceEnum InstanceType { get; set; }
		
		public VmIdentity VmIdentity { get; set; }
		
		/// <summary>
		/// Holds the RemoteActivate setup version and the running and installing flags.
		/// </summary>
		public RaInfo RaInfo { get; set; }

		public Antiviruses.AntivirusInfo[] AntivirusesInfo { get; set; }
	}
}
