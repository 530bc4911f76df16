/*
 * IDictionary-style contract mapping string keys to FieldDescriptorList values, with key-based
 * indexer, Add, Contains and Remove, plus typed Keys and Values collections.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IStringFieldDescriptorListDictionary : IStringFieldDescriptorListCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		FieldDescriptorList this[string key] {get;set;}

		IStringCollection Keys {get;}

		IFieldDescriptorListCollection Values {get;}

		void Add(
			string key,
			FieldDescriptorList value
			);

		void Clear();

		bool Contains(
			string key
			);
				
		void Remove(
			string key
			);
	}
}
