/*
 * Typed collection contract over the concrete ReferenceDescriptorOverride class rather than an
 * interface, with count, synchronization root, array copy and a typed enumerator.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IReferenceDescriptorOverrideEnumerator
	{
		ReferenceDescriptorOverride Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IReferenceDescriptorOverrideCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			ReferenceDescriptorOverride[] array,
			int arrayIndex
			);

		IReferenceDescriptorOverrideEnumerator GetEnumerator();
	}
}
