using System.Reflection;



namespace GalroLio.CorpServices.Installation
{
	/// <summary>
	/// Provides parameters for InstallApp.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class InstallAppParameters
	{
		/// <summary>
		/// Link to setup program.
		/// </summary>
		public string LinkToSetup { get; set; }

		/// <summary>
		/// Indicates that computer can be restarted automatically when installation will be finished.
		/// </summary>
		public bool AllowRestart { get; set; }

        public string CLIParameters { get; set; }

        /// <summary>
        /// Indicates that installation should be started in other thread.
        /// </summary>
        public bool IsAsync;

		/// <summary>
		/// Timeout in seconds for setup program.
		/// </summary>
		public int Timeout;
	}
}
