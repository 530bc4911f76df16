using System;
using System.Collections;
using CymeTor.EverUpdate.DAO.Lightweights;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Framework.Po;

namespace CymeTor.EverUpdate.DAO
{
	/// <summary>
	/// A persistent company, as the facades hand it out.
	/// </summary>
	public interface ICompany
	{
		NullableDateTime LastUpdate { get; set; }
	}

	/// <summary>
	/// A persistent application.
	/// </summary>
	public interface IApplication
	{
		NullableDateTime LastUpdate { get; set; }
	}

	/// <summary>
	/// A persistent category; categories nest through ParentId.
	/// </summary>
	public interface ICategory
	{
		int ParentId { get; set; }
		NullableDateTime LastUpdate { get; set; }
		IList ManifestItems { get; set; }
	}

	/// <summary>
	/// A persistent manifest with its items.
	/// </summary>
	public interface IManifest
	{
		NullableDateTime LastUpdate { get; set; }
		IList ManifestItems { get; set; }
		void AddItem(IManifestItem item);
		void RemoveItem(IManifestItem item);
	}

	/// <summary>
	/// A persistent manifest item; its key is read through IPersistable.
	/// </summary>
	public interface IManifestItem : IPersistable
	{
		string Name { get; set; }
		string Type { get; set; }
		ItemType ItemType { get; set; }
		string Version { get; set; }
		string SCMVersion { get; set; }
		string RegistryTarget { get; set; }
		NullableInt64 FileSize { get; set; }
		string FileName { get; set; }
		string TargetPath { get; set; }
		NullableDateTime CreateDate { get; set; }
		NullableDateTime LastUpdate { get; set; }
	}

	/// <summary>
	/// A persistent user of a company.
	/// </summary>
	public interface IUser
	{
		NullableDateTime LastUpdate { get; set; }
	}
}
