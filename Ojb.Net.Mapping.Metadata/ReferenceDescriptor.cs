using System;
using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Describes a relationship type of one to one relationship between objects. This relationship
	/// is class based (multiple classes may use a given relationship type though, using inheritance).
	/// Its relationship information overrides all affecting relationship types.
	/// </summary>
	public sealed class ReferenceDescriptor : RelationshipDescriptor, IReferenceDescriptor
	{
		/// <summary>
		/// Holds an IDREF, so on deserialization it must match the id of a field descriptor
		/// elsewhere in the same XML document.
		/// </summary>
		private string _foreignKeyFieldId;
		/// <summary>
		/// Names a field on the related class, not on this descriptor's class, so it is never
		/// resolved against ClassDescriptor here.
		/// </summary>
		private string _inverseForeignKeyFieldId;
		private string _declaredRelatedTypeName;

		/// <summary>
		/// Gets or sets the name of the declared type of this relationship. This is the type of the 
		/// other partner of this relationship, not the target type of a given instance.
		/// Multiple descriptors in the inheritance hierarchy may use the same declared related type name.
		/// </summary>
		[XmlAttribute()]
		public string DeclaredRelatedTypeName
		{
			// A plain stored value with no fallback, so it stays null unless it is set or
			// deserialized.
			get { return _declaredRelatedTypeName; }
			set { _declaredRelatedTypeName = value; }
		}

		/// <summary>
		/// Gets or sets the id of a foreign key field in this descriptor's class.
		/// </summary>
		[XmlElement(Type=typeof(string), DataType="IDREF")]
		public string ForeignKeyFieldId
		{
			get { return _foreignKeyFieldId; }
			set { _foreignKeyFieldId = value; }
		}

		/// <summary>
		/// Gets or sets the name of foreign key field in related descriptor. It must match
		/// a foreign key field in the foreign side of the descriptor's relationship.
		/// </summary>
		[XmlElement(Type=typeof(string), DataType="IDREF")]
		public string InverseForeignKeyFieldId
		{
			get { return _inverseForeignKeyFieldId; }
			set { _inverseForeignKeyFieldId = value; }
		}

		/// <summary>
		/// Returns an array of FieldDescriptor containing
		/// foreign keys in "this" side of relationship. The array is constructed new on each call and the changes on the returned array are not reflected
		/// on the meta data. Use dedicated method to change the meta-data.
		/// </summary>
		/// <returns></returns>
		public FieldDescriptor[] GetForeignKeyFieldDescriptor()
		{
			// Always a one-element array, because a reference has exactly one foreign key field
			// id. An id that is not found is passed through to the lookup unchanged.
			return new FieldDescriptor[] {ClassDescriptor.GetFieldDescriptorById(ForeignKeyFieldId)};
		}
	}
}
