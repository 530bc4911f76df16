/*
 * Typed ICollection-style contract for strings, with a typed enumerator whose Current returns
 * String instead of object.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IStringEnumerator
	{
		String Current {get;}
		bool MoveNext();
		void Reset();
	}

	public interface IStringCollection
	{
		int Count{get;}

		bool IsSynchronized{get;}

		Object SyncRoot{get;}

		void CopyTo(
			String[] array,
			int arrayIndex
			);

		IStringEnumerator GetEnumerator();
	}
}
