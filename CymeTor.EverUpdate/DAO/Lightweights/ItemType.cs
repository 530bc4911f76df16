using System.Xml.Serialization;

namespace CymeTor.EverUpdate.DAO.Lightweights
{
	/// <summary>
	/// The item types of the wire format; the same members, in the same order, as the client's
	/// WebService.ItemType.
	/// </summary>
	[XmlType(Namespace="http://updates.example/everupdate/")]
	public enum ItemType
	{
		File,
		RegistryEntry,
		Assembly,
		Run,
		LockedFile
	}
}
