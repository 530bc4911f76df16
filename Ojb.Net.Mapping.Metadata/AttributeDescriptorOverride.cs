using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Overrides in a class descriptor an attribute that its base class descriptor declares under
	/// the same id; what the override does not state comes from the overridden descriptor.
	/// </summary>
	public abstract class AttributeDescriptorOverride : IAttributeDescriptor
	{
		private string _id;
		private ClassDescriptor _classDescriptor;
		private IAttributeDescriptor _overridenAttributeDescriptor;

		public virtual string GetFieldTypeName()
		{
			return OverridenAttributeDescriptor.GetFieldTypeName();
		}

		[XmlAttribute()]
		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		[XmlIgnore()]
		public bool ExcludeFromFactoryConstructor
		{
			get { return OverridenAttributeDescriptor.ExcludeFromFactoryConstructor; }
		}

		[XmlIgnore()]
		public string FieldName
		{
			get { return OverridenAttributeDescriptor.FieldName; }
		}

		[XmlIgnore()]
		public string Accessibility
		{
			get { return OverridenAttributeDescriptor.Accessibility; }
		}

		[XmlIgnore()]
		public string PropertyName
		{
			get { return OverridenAttributeDescriptor.PropertyName; }
		}

		[XmlIgnore()]
		public bool IsReadOnly
		{
			get { return OverridenAttributeDescriptor.IsReadOnly; }
		}

		[XmlIgnore()]
		public bool IsDeclaredInBaseClass
		{
			get { return OverridenAttributeDescriptor.IsDeclaredInBaseClass; }
		}

		[XmlIgnore()]
		public PersistentField PersistentField
		{
			get { return OverridenAttributeDescriptor.PersistentField; }
		}

		public void InitializePersistentField()
		{
		}

		[XmlIgnore()]
		public ClassDescriptor ClassDescriptor
		{
			get { return _classDescriptor; }
			set { _classDescriptor = value; }
		}

		/// <summary>
		/// Gets or sets the attribute descriptor this attribute descriptor is overriding
		/// </summary>
		[XmlIgnore()]
		public IAttributeDescriptor OverridenAttributeDescriptor
		{
			get { return _overridenAttributeDescriptor; }
			set { _overridenAttributeDescriptor = value; }
		}

		public void Initialize()
		{
			OverridenAttributeDescriptor = ClassDescriptor.GetBaseClassDescriptor().GetAttributeDescriptorById(Id);
		}
	}
}
