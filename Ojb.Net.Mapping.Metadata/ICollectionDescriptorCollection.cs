/*
 * Typed counterpart of ICollection and IEnumerator for CollectionDescriptor items, giving count,
 * synchronization root, array copy and a typed enumerator.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface ICollectionDescriptorEnumerator
	{
		CollectionDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface ICollectionDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			CollectionDescriptor[] array,
			int arrayIndex
			);

		ICollectionDescriptorEnumerator GetEnumerator();
	}
}
