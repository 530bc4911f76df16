using System;

namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Enumerates the possible editability levels of an object.
	/// </summary>
	[Serializable()]
	public enum Editability
	{
		/// <summary>
		/// Indicates that editabilty has not been specified for the given context.
		/// </summary>
		NotSpecified,

		/// <summary>
		/// Indicates that the property is read only.
		/// </summary>
		ReadOnly,

		/// <summary>
		/// Indicates that the property can't be changed (immutable).
		/// </summary>
		Immutable,

		/// <summary>
		/// Indicates that the property can be changed (editable).
		/// </summary>
		Editable
	}
}
