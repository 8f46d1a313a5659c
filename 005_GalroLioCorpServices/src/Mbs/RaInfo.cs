using System.Reflection;



namespace GalroLio.CorpServices.Mbs
{
	/// <summary>
	/// Information about RemoteActivate.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class RaInfo
	{
		/// <summary>
		/// RemoteActivate setup version.
		/// </summary>
		public string SetupVersion { get; set; }

		/// <summary>
		/// Value which indicates that RemoteActivate is running.
		/// </summary>
		public bool IsRunned { get; set; }
		
		/// <summary>
		/// Value which indicates that product is installing.
		/// </summary>
		public bool IsInstalling { get; set; }
	}
}
