using System.Collections;
using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Names a type known to the repository.
	/// </summary>
	public class TypeDescriptor
	{
		private string _name;

		[XmlAttribute()]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
	}

	/// <summary>
	/// A list of field descriptors, such as the fields of a key.
	/// </summary>
	public class FieldDescriptorList : ArrayList
	{
	}

	/// <summary>
	/// A key with its list of field descriptors.
	/// </summary>
	public struct StringFieldDescriptorListEntry
	{
		public string Key;
		public FieldDescriptorList Value;
	}
}
