/*
 * IList-style editing over IAttributeDescriptor items; because elements are typed by interface,
 * concrete descriptors and overrides can sit side by side and be found or removed by value.
 */
namespace Ojb.Net.Mapping.Metadata
{
	public interface IIAttributeDescriptorList : IIAttributeDescriptorCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		IAttributeDescriptor this[int index] {get;set;}

		int Add(
			IAttributeDescriptor value
			);

		void Clear();

		bool Contains(
			IAttributeDescriptor value
			);
				
		int IndexOf(
			IAttributeDescriptor value
			);

		void Insert(
			int index,
			IAttributeDescriptor value
			);

		void Remove(
			IAttributeDescriptor value
			);

		void RemoveAt(
			int index
			);
			
	}
}
