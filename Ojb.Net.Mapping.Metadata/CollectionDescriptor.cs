using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Describes a collection of related objects: 1:n through a foreign key field of the element
	/// class, or m:n through a link table (IndirectionTable) that holds both primary keys.
	/// </summary>
	public class CollectionDescriptor : RelationshipDescriptor
	{
		private string _foreignKeyFieldId;
		private string _indirectionTable;
		private string _fkToThisClass;
		private string _fkToItemClass;

		/// <summary>
		/// For 1:n: the id of the field of the element class that holds this object's key.
		/// </summary>
		[XmlAttribute(DataType="IDREF")]
		public string ForeignKeyFieldId
		{
			get { return _foreignKeyFieldId; }
			set { _foreignKeyFieldId = value; }
		}

		[XmlAttribute()]
		public string IndirectionTable
		{
			get { return _indirectionTable; }
			set { _indirectionTable = value; }
		}

		/// <summary>
		/// For m:n: the link table column that holds this object's key.
		/// </summary>
		[XmlAttribute()]
		public string FkToThisClass
		{
			get { return _fkToThisClass; }
			set { _fkToThisClass = value; }
		}

		/// <summary>
		/// For m:n: the link table column that holds the element's key.
		/// </summary>
		[XmlAttribute()]
		public string FkToItemClass
		{
			get { return _fkToItemClass; }
			set { _fkToItemClass = value; }
		}

		[XmlIgnore()]
		public bool IsMtoN
		{
			get { return !ValidationUtil.IsNullOrEmpty(_indirectionTable); }
		}

		/// <summary>
		/// The foreign key field of the element class, for a 1:n collection.
		/// </summary>
		public FieldDescriptor GetForeignKeyFieldDescriptor()
		{
			return ClassDescriptor.DescriptorRepository.GetClassDescriptorById(RelatedClassName).GetFieldDescriptorById(ForeignKeyFieldId);
		}
	}
}
