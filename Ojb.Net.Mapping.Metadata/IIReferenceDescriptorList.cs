/*
 * IList-style contract over IReferenceDescriptor items: indexed get and set, Add returning the
 * position, membership and index lookup, and insert or remove by value or index.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IIReferenceDescriptorList : IIReferenceDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		IReferenceDescriptor this[int index] {get;set;}

		int Add(
			IReferenceDescriptor value
			);

		void Clear();

		bool Contains(
			IReferenceDescriptor value
			);
				
		int IndexOf(
			IReferenceDescriptor value
			);

		void Insert(
			int index,
			IReferenceDescriptor value
			);

		void Remove(
			IReferenceDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
