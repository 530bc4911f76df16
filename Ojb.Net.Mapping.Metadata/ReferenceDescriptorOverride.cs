using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Represents an override of a one to one relationship between objects inside class descriptor where this relationship is defined.
	/// </summary>
	public sealed class ReferenceDescriptorOverride : RelationshipDescriptorOverride, IReferenceDescriptor
	{
		/// <summary>
		/// Unlike RelatedClassName, this has no fallback to the overridden descriptor, so it is
		/// null unless set on the override itself.
		/// </summary>
		private string _declaredRelatedTypeName;

		/// <summary>
		/// Gets or sets the name of the declared type of this relationship. This is the type of the 
		/// other partner of this relationship, not the target type of a given instance.
		/// Multiple descriptors in the inheritance hierarchy may use the same declared related type name.
		/// </summary>
		[XmlAttribute()]
		public string DeclaredRelatedTypeName
		{
			get { return _declaredRelatedTypeName; }
			set { _declaredRelatedTypeName = value; }
		}

		/// <summary>
		/// Gets the field ID
		/// </summary>
		[XmlIgnore()]
		public string ForeignKeyFieldId
		{
			// Foreign keys always come from the overridden descriptor, so an override can never
			// remap which columns link the two sides.
			get{return OverridenAttributeDescriptor.ForeignKeyFieldId;}
		}

		/// <summary>
		/// Gets the field ID
		/// </summary>
		[XmlIgnore()]
		public string InverseForeignKeyFieldId
		{
			get{return OverridenAttributeDescriptor.InverseForeignKeyFieldId;}
		}



		/// <summary>
		/// Returns an array of FieldDescriptor containing
		/// foreign keys in "this" side of relationship. The array is constructed new on each call and the changes on the returned array are not reflected
		/// on the meta data. Use dedicated method to change the meta-data.
		/// </summary>
		/// <returns></returns>
		public FieldDescriptor[] GetForeignKeyFieldDescriptor()
		{
			// Delegates so that the field ids are resolved in the base descriptor's class and not
			// in the overriding class.
			return this.OverridenAttributeDescriptor.GetForeignKeyFieldDescriptor();
		}


		/// <summary>
		/// Gets or sets the attribute descriptor this attribute descriptor is overriding
		/// </summary>
		[XmlIgnore()]
		new public IReferenceDescriptor OverridenAttributeDescriptor
		{
			get 
			{
				// This requires the overridden descriptor to be a reference descriptor; a
				// collection descriptor assigned here would make this getter throw.
				return (IReferenceDescriptor) base.OverridenAttributeDescriptor;
			}
			set 
			{
				base.OverridenAttributeDescriptor = value;
			}
		}

	}
}
