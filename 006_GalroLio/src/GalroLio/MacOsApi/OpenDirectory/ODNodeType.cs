/*
 * Directory node type codes kept as raw uint values for native calls; they are not sequential.
 */
namespace GalroLio.MacOsApi.OpenDirectory
{
    public enum ODNodeType : uint
	{
		Authentication = 0x2201,
		Contacts = 0x2204,
		Network = 0x2205,
		LocalNodes = 0x2200,
        Configure = 0x2202
	}
}
