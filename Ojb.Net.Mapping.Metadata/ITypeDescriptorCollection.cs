/*
 * Typed ICollection-style contract for TypeDescriptor items, with synchronization root, array copy
 * and an enumerator whose Current is TypeDescriptor.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface ITypeDescriptorEnumerator
	{
		TypeDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface ITypeDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			TypeDescriptor[] array,
			int arrayIndex
			);

		ITypeDescriptorEnumerator GetEnumerator();
	}
}
