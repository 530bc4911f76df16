namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Interface descibng attribute like field and reference handling.
	/// Since Reference desribes relationships it is builtin here, is not good OO design,
	/// but help dasign be focused on mapping functionality only.
	/// </summary>
	public interface IAttributeDescriptor
	{
		/// <summary>
		/// Gets the name of the type of this field. For overrides this is a delegation 
		/// to OverridenAttributeDescriptor.
		/// </summary>
		/// <returns></returns>
		string GetFieldTypeName();

		/// <summary>
		/// Gets the id of this descriptor, which is matching the go-field attribute of e.g. persistent 
		/// fields.
		/// </summary>
		string Id{get;}// readonly for overridden descriptors

		/// <summary>
		/// Gets a value indicating whether a persistent field is readonly. Readonly fields are typically 
		/// constant and event is unable to store fields that are specified as readonly. This
		/// needs to be used with caution for referneces, since specifying a reference to be readonly in the metadata
		/// hurts fault tolerance of store/delete operations (so other means that explicit setting of relationship partners should be used).
		/// -- for overridden descriptors this could be editable readonly only.
		/// </summary>
		bool ExcludeFromFactoryConstructor{get;}

		/// <summary>
		/// Gets the field name. This is the name of attribute in the class for mapping purposes, and can't be 
		/// specified by the user. The attribute with this name is also searched for in the base classes,
		/// therefore this attribute can be placed there.
		/// </summary>
		string FieldName{get;}// readonly for overridden fields

		/// <summary>
		/// Gets the accessibility of the attribute. By default only public fields and properties are accepted,
		/// however other accessibility values can also be set and they will also work.
		/// </summary>
		string Accessibility{get;}

		/// <summary>
		/// Gets the property name that is associated with this field. This name is derived through naming conventions.
		/// There is an option in the base for doing wild-card mappings or explicit per field mappig, but
		/// overriden fields default to base class settings.
		/// </summary>
		string PropertyName{get;}

		/// <summary>
		/// Gets a value indicating whether the attribute derived from the field or property in the class if readonly.
		/// Readonly attribute otherwise can't be set through set method gefore first get method call.
		/// Use readonly sparsely, since it can cause persisiton problems specifically 
		/// with references.
		/// </summary>
		bool IsReadOnly{get;}

		/// <summary>
		/// Gets a value indicating whether this descriptor is declared in the base class 
		/// instead of concrete class, and therefore should be 
		/// mapped (stored and loaded) first and swizzled (the other relationship in the relationship type should be set to poin to it) 
		/// later.
		/// </summary>
		bool IsDeclaredInBaseClass{get;}

		/// <summary>
		/// Gets the persistent field that interfacee to the attribute described by this instance.
		/// </summary>
		PersistentField PersistentField {get;}

		/// <summary>
		/// Initialize the persistent field of this attribute.
		/// </summary>
		void InitializePersistentField();

		/// <summary>
		/// Gets or sets the containing Descriptor. This might not be a concrete, but abstract descriptor (when 
		/// there is a class representing and storing the attribute (trough reference).
		/// </summary>
		ClassDescriptor ClassDescriptor {get;set;}

		/// <summary>
		/// Initialize this object after loading it from the persistent store.
		/// </summary>
		void Initialize();
	}
}
