using System;
using System.Xml.Serialization;
namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Represents one object type as it appeares in an associations, multi multi, or collections.
	/// </summary>
	[XmlInclude(typeof(ReferenceDescriptorOverride))]
	public abstract class RelationshipDescriptorOverride : AttributeDescriptorOverride, IRelationshipDescriptor
	{
		/// <summary>
		/// Marked as IDREF when serialized, so a non-empty value must name a class descriptor id in
		/// the same document.
		/// </summary>
		private string _relatedClassName;

		/// <summary>
		/// Returns the name of the class that this holds, or will hold.
		/// </summary>
		public override string GetFieldTypeName() // implementing IAttributeDescriptor
		{
			return RelatedClassName;
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <returns></returns>
		public Type GetRelatedType()
		{
			// Resolution goes through the repository of the containing class descriptor, so
			// ClassDescriptor must be assigned before this is called.
			return this.ClassDescriptor.DescriptorRepository.GetType(RelatedClassName);

		}

		/// <summary>
		/// Gets the id of the related class descriptor. This class also knows about how to store related object (reference) of this type, while the related class knows how to handle relationships to this type alone.
		/// </summary>
		[XmlAttribute(DataType="IDREF")]
		public string RelatedClassName
		{
			get
			{
				// An unset or empty name falls back to the overridden descriptor, so an override
				// only has to state what differs from the base mapping.
				if (ValidationUtil.IsNullOrEmpty(_relatedClassName))
					return OverridenAttributeDescriptor.RelatedClassName;
				else
					return _relatedClassName;
			}
			set
			{
				_relatedClassName = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether during delete operation on "this" object the link between the 'other' should be deleted.
		/// The delete cascade depends only on containment/composition/association type of relationship and not inheritance/implementation/usage type of relationship.
		/// </summary>
		[XmlIgnore()]
		public bool CascadeDelete
		{
			// Cascade settings cannot be overridden. They always come from the base descriptor,
			// which keeps delete behaviour the same across the hierarchy.
			get { return OverridenAttributeDescriptor.CascadeDelete; }
		}

		/// <summary>
		/// Gets a value indicating whether during save operation on "this" object the linked object should be saved as well.
		/// The save cascade depends only on containment/composition/association type of relationship and not inheritance/implementation/usage type of relationship.
		/// </summary>
		[XmlIgnore()]
		public bool CascadeStore
		{
			get { return OverridenAttributeDescriptor.CascadeStore; }
		}

		/// <summary>
		/// Gets or sets the attribute descriptor this attribute descriptor is overriding
		/// </summary>
		[XmlIgnore()]
		new public IRelationshipDescriptor OverridenAttributeDescriptor
		{
			get 
			{
				// The cast fails at runtime if the base property holds a descriptor that is not a
				// relationship descriptor.
				return (IRelationshipDescriptor) base.OverridenAttributeDescriptor;
			}
			set 
			{
				base.OverridenAttributeDescriptor = value;
			}
		}
	}
}
