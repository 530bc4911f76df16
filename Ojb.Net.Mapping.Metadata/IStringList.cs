/*
 * Extends the string collection with IList-style members: a settable int indexer, Add returning
 * the position, Contains, IndexOf, Insert, Remove and RemoveAt, all typed to String.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IStringList : IStringCollection
	{
		bool IsFixedSize {get;}

		bool IsReadOnly {get;}

		String this[int index] {get;set;}

		int Add(
			String value
			);

		void Clear();

		bool Contains(
			String value
			);
				
		int IndexOf(
			String value
			);

		void Insert(
			int index,
			String value
			);

		void Remove(
			String value
			);

		void RemoveAt(
			int index
			);
			
	}
}
