/*
 * Typed read-only collection and enumerator contracts for ClassDescriptor items, shaped like the
 * non-generic ICollection and IEnumerator members.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IClassDescriptorEnumerator
	{
		ClassDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IClassDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			ClassDescriptor[] array,
			int arrayIndex
			);

		IClassDescriptorEnumerator GetEnumerator();
	}
}
