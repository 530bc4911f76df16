/*
 * Same collection contract as the other typed collections, but each element is itself a
 * FieldDescriptorList, so enumeration yields whole lists.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IFieldDescriptorListEnumerator
	{
		FieldDescriptorList Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IFieldDescriptorListCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			FieldDescriptorList[] array,
			int arrayIndex
			);

		IFieldDescriptorListEnumerator GetEnumerator();
	}
}
