/*
 * IList-style contract whose elements are FieldDescriptorList values, letting callers hold an
 * ordered, indexable sequence of field-descriptor lists and add, insert, find or remove whole
 * lists.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IFieldDescriptorListList : IFieldDescriptorListCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		FieldDescriptorList this[int index] {get;set;}

		int Add(
			FieldDescriptorList value
			);

		void Clear();

		bool Contains(
			FieldDescriptorList value
			);
				
		int IndexOf(
			FieldDescriptorList value
			);

		void Insert(
			int index,
			FieldDescriptorList value
			);

		void Remove(
			FieldDescriptorList value
			);

		void RemoveAt(
			int index
			);
			
	}
}
