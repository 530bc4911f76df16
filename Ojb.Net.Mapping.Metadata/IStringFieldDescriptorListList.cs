/*
 * IList-style contract over StringFieldDescriptorListEntry items, keeping key and list pairs in
 * positional order; unlike the dictionary contract, lookup and removal go by whole entry or index,
 * not by key.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IStringFieldDescriptorListList : IStringFieldDescriptorListCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		StringFieldDescriptorListEntry this[int index] {get;set;}

		int Add(
			StringFieldDescriptorListEntry entry
			);

		void Clear();

		bool Contains(
			StringFieldDescriptorListEntry entry
			);
				
		int IndexOf(
			StringFieldDescriptorListEntry entry
			);

		void Insert(
			int index,
			StringFieldDescriptorListEntry entry
			);

		void Remove(
			StringFieldDescriptorListEntry entry
			);

		void RemoveAt(
			int index
			);
			
	}
}
