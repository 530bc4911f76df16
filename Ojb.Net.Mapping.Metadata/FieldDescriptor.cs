using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Describes a persistent field: the column it is stored in and whether it is (part of) the
	/// primary key or an identity column the database fills.
	/// </summary>
	public class FieldDescriptor : AttributeDescriptor
	{
		private string _columnName;
		private string _fieldTypeName;
		private bool _primaryKey;
		private bool _identity;

		[XmlAttribute()]
		public string ColumnName
		{
			get { return ValidationUtil.IsNullOrEmpty(_columnName) ? FieldName : _columnName; }
			set { _columnName = value; }
		}

		[XmlAttribute()]
		public string FieldTypeName
		{
			get { return _fieldTypeName; }
			set { _fieldTypeName = value; }
		}

		[XmlAttribute()]
		public bool PrimaryKey
		{
			get { return _primaryKey; }
			set { _primaryKey = value; }
		}

		[XmlAttribute()]
		public bool Identity
		{
			get { return _identity; }
			set { _identity = value; }
		}

		public override string GetFieldTypeName()
		{
			return _fieldTypeName;
		}

		/// <summary>
		/// A primary key field is read and written through the object's primary key, not through a
		/// property of its own.
		/// </summary>
		public override void Initialize()
		{
			if (!PrimaryKey)
				InitializePersistentField();
		}
	}
}
