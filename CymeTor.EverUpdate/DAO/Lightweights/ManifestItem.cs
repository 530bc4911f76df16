/*
 * Plain serializable copy of a manifest item with public fields; Type holds the ItemType enum
 * itself, while the persistent ManifestItem keeps the type as a string.
 */
using System;
using System.Xml.Serialization;

namespace CymeTor.EverUpdate.DAO.Lightweights
{
	[Serializable]
	public class ManifestItem 
	{
		public int Id;
		public int CompanyId;
		public string Name;
		public string Action;
		public ItemType Type;
		public int Sequence;
		public string Version;
		public string SCMVersion;
		public string RegistryTarget;
		public long FileSize;
		public string FileName;
		public string TargetPath;
		public string Args;
		public DateTime CreateDate;
		public DateTime LastUpdate;
		
		public ManifestItem()
		{
		}
	}
}
