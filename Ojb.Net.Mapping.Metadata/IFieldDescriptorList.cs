/*
 * Typed IList-style contract over FieldDescriptor items: adds an int indexer, Add returning the
 * new position, membership and index lookup, and insert or remove by value or index.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IFieldDescriptorList : IFieldDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		FieldDescriptor this[int index] {get;set;}

		int Add(
			FieldDescriptor value
			);

		void Clear();

		bool Contains(
			FieldDescriptor value
			);
				
		int IndexOf(
			FieldDescriptor value
			);

		void Insert(
			int index,
			FieldDescriptor value
			);

		void Remove(
			FieldDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
