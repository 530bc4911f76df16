/*
 * Typed collection contract over IReferenceDescriptor, which both ReferenceDescriptor and
 * ReferenceDescriptorOverride implement, so enumeration sees one-to-one relationships and their
 * overrides alike.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IIReferenceDescriptorEnumerator
	{
		IReferenceDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IIReferenceDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			IReferenceDescriptor[] array,
			int arrayIndex
			);

		IIReferenceDescriptorEnumerator GetEnumerator();
	}
}
