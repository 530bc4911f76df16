/*
 * Collection contract for string-keyed FieldDescriptorList entries; the enumerator exposes Key,
 * Value, Entry and Current, the last two typed as StringFieldDescriptorListEntry, and CopyTo
 * copies whole entries.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IStringFieldDescriptorListEnumerator
	{
		string Key {get;}
		FieldDescriptorList Value {get;}
		StringFieldDescriptorListEntry Entry {get;}
		StringFieldDescriptorListEntry Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IStringFieldDescriptorListCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			StringFieldDescriptorListEntry[] array,
			int arrayIndex
			);

		IStringFieldDescriptorListEnumerator GetEnumerator();
	}
}
