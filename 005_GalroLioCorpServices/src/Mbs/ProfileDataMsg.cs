using System.Reflection;



namespace GalroLio.CorpServices.Mbs
{
	/// <summary>
	/// Represents message for registration provider.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ProfileDataMsg
	{
		public string UserLogin { get; set; }

		public string ProfileName { get; set; }
	}
}
