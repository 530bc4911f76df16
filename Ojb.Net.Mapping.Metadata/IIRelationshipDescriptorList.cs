/*
 * Extends the relationship-descriptor collection with IList-style members, so any
 * IRelationshipDescriptor, including IReferenceDescriptor implementers, can be stored, indexed,
 * inserted at a position, searched and removed.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IIRelationshipDescriptorList : IIRelationshipDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		IRelationshipDescriptor this[int index] {get;set;}

		int Add(
			IRelationshipDescriptor value
			);

		void Clear();

		bool Contains(
			IRelationshipDescriptor value
			);
				
		int IndexOf(
			IRelationshipDescriptor value
			);

		void Insert(
			int index,
			IRelationshipDescriptor value
			);

		void Remove(
			IRelationshipDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
