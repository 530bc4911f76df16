using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Base of the descriptors of one attribute of a class: a field, a reference or a collection.
	/// </summary>
	public abstract class AttributeDescriptor : IAttributeDescriptor
	{
		private string _id;
		private string _fieldName;
		private string _propertyName;
		private string _accessibility;
		private bool _excludeFromFactoryConstructor;
		private bool _isReadOnly;
		private bool _isDeclaredInBaseClass;
		private PersistentField _persistentField;
		private ClassDescriptor _classDescriptor;

		public abstract string GetFieldTypeName();

		[XmlAttribute(DataType="ID")]
		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		[XmlAttribute()]
		public bool ExcludeFromFactoryConstructor
		{
			get { return _excludeFromFactoryConstructor; }
			set { _excludeFromFactoryConstructor = value; }
		}

		[XmlAttribute()]
		public string FieldName
		{
			get { return _fieldName; }
			set { _fieldName = value; }
		}

		[XmlAttribute()]
		public string Accessibility
		{
			get { return _accessibility; }
			set { _accessibility = value; }
		}

		/// <summary>
		/// The property the attribute is read and written through; by naming convention the field
		/// name when it is not given.
		/// </summary>
		[XmlAttribute()]
		public string PropertyName
		{
			get { return ValidationUtil.IsNullOrEmpty(_propertyName) ? _fieldName : _propertyName; }
			set { _propertyName = value; }
		}

		[XmlAttribute()]
		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set { _isReadOnly = value; }
		}

		[XmlAttribute()]
		public bool IsDeclaredInBaseClass
		{
			get { return _isDeclaredInBaseClass; }
			set { _isDeclaredInBaseClass = value; }
		}

		[XmlIgnore()]
		public PersistentField PersistentField
		{
			get { return _persistentField; }
		}

		[XmlIgnore()]
		public ClassDescriptor ClassDescriptor
		{
			get { return _classDescriptor; }
			set { _classDescriptor = value; }
		}

		public void InitializePersistentField()
		{
			_persistentField = ValidationUtil.IsNullOrEmpty(PropertyName) ? null : new PersistentField(ClassDescriptor.GetClassType(), PropertyName);
		}

		public virtual void Initialize()
		{
			InitializePersistentField();
		}
	}
}
