/*
 * IList-style contract over ReferenceDescriptorOverride items, each of which delegates its
 * foreign-key ids and cascade flags to the descriptor it overrides; the list adds indexed access,
 * insertion, lookup and removal.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IReferenceDescriptorOverrideList : IReferenceDescriptorOverrideCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		ReferenceDescriptorOverride this[int index] {get;set;}

		int Add(
			ReferenceDescriptorOverride value
			);

		void Clear();

		bool Contains(
			ReferenceDescriptorOverride value
			);
				
		int IndexOf(
			ReferenceDescriptorOverride value
			);

		void Insert(
			int index,
			ReferenceDescriptorOverride value
			);

		void Remove(
			ReferenceDescriptorOverride value
			);

		void RemoveAt(
			int index
			);
			
	}
}
