/*
 * Typed ICollection-style contract for FieldDescriptor items; enumeration goes through
 * IFieldDescriptorEnumerator, whose Current is typed as FieldDescriptor.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IFieldDescriptorEnumerator
	{
		FieldDescriptor Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IFieldDescriptorCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			FieldDescriptor[] array,
			int arrayIndex
			);

		IFieldDescriptorEnumerator GetEnumerator();
	}
}
