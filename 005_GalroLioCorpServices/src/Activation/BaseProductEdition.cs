/*
 * Describes one product edition; its Id is matched against license product GUIDs.
 */
namespace GalroLio.CorpServices.Activation;

public class BaseProductEdition
{
	public string Id { get; set; }
	public string DisplayName { get; set; }
	public string ProductName { get; set; }
	public string ShortName { get; set; }
	public string Description { get; set; }
}
