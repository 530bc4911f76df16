/*
 * Extends attributes with the related type and name and two cascade flags.
 */
using System;

namespace Ojb.Net.Mapping.Metadata
{
	public interface IRelationshipDescriptor : IAttributeDescriptor
	{
		Type GetRelatedType();
		string RelatedClassName {get;}

		bool CascadeDelete {get;}
		bool CascadeStore {get;}
	}
}
