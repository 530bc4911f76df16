using System;
using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Base of the descriptors of a relationship to objects of another class.
	/// </summary>
	[XmlInclude(typeof(ReferenceDescriptor))]
	[XmlInclude(typeof(CollectionDescriptor))]
	public abstract class RelationshipDescriptor : AttributeDescriptor, IRelationshipDescriptor
	{
		private string _relatedClassName;
		private bool _cascadeDelete;
		private bool _cascadeStore;

		/// <summary>
		/// The id of the related class descriptor.
		/// </summary>
		[XmlAttribute(DataType="IDREF")]
		public string RelatedClassName
		{
			get { return _relatedClassName; }
			set { _relatedClassName = value; }
		}

		[XmlAttribute()]
		public bool CascadeDelete
		{
			get { return _cascadeDelete; }
			set { _cascadeDelete = value; }
		}

		[XmlAttribute()]
		public bool CascadeStore
		{
			get { return _cascadeStore; }
			set { _cascadeStore = value; }
		}

		public Type GetRelatedType()
		{
			return ClassDescriptor.DescriptorRepository.GetType(RelatedClassName);
		}

		public override string GetFieldTypeName()
		{
			return RelatedClassName;
		}
	}
}
