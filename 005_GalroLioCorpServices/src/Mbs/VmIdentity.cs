using System.Reflection;



namespace GalroLio.CorpServices.Mbs
{
	/// <summary>
	/// Cloud virtual machine identity information.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class VmIdentity
	{
		/// <summary>
		/// Cloud virtual machine identifier.
		/// </summary>
		public string InstanceId { get; set; }
		
		/// <summary>
		/// Availability zone id.
		/// </summary>
		public string AvailableZoneId { get; set; }
	}
}
