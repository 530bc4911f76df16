/*
 * Adds IList-style editing over CollectionDescriptor items to the typed collection: an int indexer
 * with setter, Add returning the new index, and Contains, IndexOf, Insert, Remove and RemoveAt.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface ICollectionDescriptorList : ICollectionDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		CollectionDescriptor this[int index] {get;set;}

		int Add(
			CollectionDescriptor value
			);

		void Clear();

		bool Contains(
			CollectionDescriptor value
			);
				
		int IndexOf(
			CollectionDescriptor value
			);

		void Insert(
			int index,
			CollectionDescriptor value
			);

		void Remove(
			CollectionDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
