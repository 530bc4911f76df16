/*
 * Typed collection contract over the IAttributeDescriptor interface, so one collection can hold
 * any implementer, such as relationship overrides, behind a typed enumerator.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IIAttributeDescriptorEnumerator
	{
		IAttributeDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IIAttributeDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			IAttributeDescriptor[] array,
			int arrayIndex
			);

		IIAttributeDescriptorEnumerator GetEnumerator();
	}
}
