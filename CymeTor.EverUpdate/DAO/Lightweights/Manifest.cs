/*
 * Plain serializable copy of a manifest with public fields, nesting the lightweight Application
 * and Company and an array of ManifestItem copies. The XmlType attribute sets the XML namespace
 * used for this type, and the dates are non-nullable.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CymeTor.EverUpdate.DAO.Lightweights
{
	[XmlType(Namespace="http://updates.example/everupdate/")]
	[Serializable]
	public class Manifest 
	{
		public int Id;
		public int CompanyId;
		public int AppId;
		public string Version;
		public string FinalVersion;
		public string Name;
		public string Description;
		public long PackageSize;
		public string SCMVersion;
		public bool RebootRequired;
		public bool BackupFiles;
		public Application Application;
		public Company Company;
		public DateTime CreateDate;
		public DateTime LastUpdate;

        public ManifestItem[] ManifestItems;
        
        public Manifest()
		{
		}
	}
}
