/*
 * Typed collection contract over IRelationshipDescriptor, the base interface of reference
 * descriptors, exposing count, synchronization root, array copy and a typed enumerator.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IIRelationshipDescriptorEnumerator
	{
		IRelationshipDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IIRelationshipDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			IRelationshipDescriptor[] array,
			int arrayIndex
			);

		IIRelationshipDescriptorEnumerator GetEnumerator();
	}
}
