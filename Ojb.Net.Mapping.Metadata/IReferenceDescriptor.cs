/*
 * Adds to relationships the declared partner type, foreign-key field ids and their resolved field
 * descriptors.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IReferenceDescriptor : IRelationshipDescriptor
	{
		string DeclaredRelatedTypeName {get;}

		string ForeignKeyFieldId {get;}

		string InverseForeignKeyFieldId {get;}

		FieldDescriptor[] GetForeignKeyFieldDescriptor();
	}
}
