/*
 * Extends the typed ClassDescriptor collection with the IList-style members: an int indexer, Add
 * returning the new position, and insert, search and remove operations.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IClassDescriptorList : IClassDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		ClassDescriptor this[int index] {get;set;}

		int Add(
			ClassDescriptor value
			);

		void Clear();

		bool Contains(
			ClassDescriptor value
			);
				
		int IndexOf(
			ClassDescriptor value
			);

		void Insert(
			int index,
			ClassDescriptor value
			);

		void Remove(
			ClassDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
