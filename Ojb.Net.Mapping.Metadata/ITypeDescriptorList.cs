/*
 * Adds IList-style editing to the TypeDescriptor collection: an indexer with setter, Add returning
 * the new index, and insert, lookup and removal by value or position.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface ITypeDescriptorList : ITypeDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		TypeDescriptor this[int index] {get;set;}

		int Add(
			TypeDescriptor value
			);

		void Clear();

		bool Contains(
			TypeDescriptor value
			);
				
		int IndexOf(
			TypeDescriptor value
			);

		void Insert(
			int index,
			TypeDescriptor value
			);

		void Remove(
			TypeDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
