/*
 * Two sort directions; ASCENDING, declared first, is the default zero value.
 */
using System.Xml.Serialization;

namespace Ojb.Net.Mapping.Metadata
{
	public enum Sort
	{
		ASCENDING,
		DESCENDING
	}
}
