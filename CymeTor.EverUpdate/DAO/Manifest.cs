/*
 * Represents one manifest record as an EditableObject that implements IManifest: version data,
 * package size, reboot and backup flags, links to an application and a company, and a list of
 * manifest items. The stored-record constructor takes ids and integer flags, while the new-entry
 * constructor takes IApplication and ICompany objects and a bool, so which of the ids or the
 * references get filled depends on the path used. Both public constructors create an empty
 * ArrayList for the items, which AddItem and RemoveItem rely on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CymeTor.EverUpdate.Facade;

using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;

namespace CymeTor.EverUpdate.DAO
{
	[Serializable]
	public class Manifest : EditableObject, IManifest
	{
		private int companyid;
		private int appid;
		private string version;
		private string finalVersion;
		private string name;
		private string description;
		private long packagesize;
		private string scmversion;
		private bool rebootrequired;
		private bool backupfiles;
		private NullableDateTime createdate;
		private string createdby;
		private NullableDateTime lastupdate;
		
		/// <summary>
		/// References to the application and company, kept apart from appid and companyid; setting
		/// one never updates the other.
		/// </summary>
		private IApplication application;
		private ICompany company;
		
		private IList manifestItems;

		/// <summary>
		/// Deserialization path; the item list is not created in this constructor body.
		/// </summary>
		protected Manifest(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		
		/// <summary>
		/// Stored-record constructor; the application and company references stay null here, and
		/// only the ids are set.
		/// </summary>
		public Manifest(int primaryKey, int companyid, int appid, string version, string finalVersion, string name, string description, long packagesize, string scmversion,
			int rebootrequired, int backupfiles, NullableDateTime createdate, string createdby, NullableDateTime lastupdate) : base (primaryKey)
		{
			this.companyid = companyid;
			this.appid = appid;
			this.version = version;
			this.finalVersion = finalVersion;
			this.name = name;
			this.description = description;
			this.packagesize = packagesize;
			this.scmversion = scmversion;
			// Integer flags map to true only when they equal exactly 1, so 0, 2 or -1 all give
			// false.
			this.rebootrequired = rebootrequired == 1 ? true : false;
			this.backupfiles = backupfiles == 1 ? true : false;
			this.manifestItems = new System.Collections.ArrayList();
			this.createdate = createdate;
			this.createdby = createdby;
			this.lastupdate = lastupdate;
		}

		/// <summary>
		/// New-entry constructor: companyid and appid stay 0, scmversion stays null and backupfiles
		/// stays false until they are set.
		/// </summary>
		public Manifest(IApplication application, ICompany company, string version, string finalVersion, string name, string description, long packagesize, bool rebootrequired, string createdby)
		{
			this.application = application;
			this.company = company;
			this.version = version;
			this.finalVersion = finalVersion;
			this.name = name;
			this.description = description;
			this.packagesize = packagesize;
			this.rebootrequired = rebootrequired;
			this.manifestItems = new System.Collections.ArrayList();
			// Creation time uses the local DateTime.Now; lastupdate keeps its default.
			this.createdate = DateTime.Now;
			this.createdby = createdby;
		}

		[Mutator]
		public virtual int CompanyId
		{
			get
			{
				return companyid;
			}
			set
			{
				companyid = value;
			}
		}
		
		[Mutator]
		public virtual int AppId
		{
			get
			{
				return appid;
			}
			set
			{
				appid = value;
			}
		}
		
		[Mutator]
		public virtual string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		[Mutator]
		public virtual string FinalVersion
		{
			get
			{
				return finalVersion;
			}
			set
			{
				finalVersion = value;
			}
		}

		[Mutator]
		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		[Mutator]
		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		[Mutator]
		public virtual long PackageSize
		{
			get
			{
				return packagesize;
			}
			set
			{
				packagesize = value;
			}
		}

		[Mutator]
		public virtual string SCMVersion
		{
			get
			{
				return scmversion;
			}
			set
			{
				scmversion = value;
			}
		}

		[Mutator]
		public virtual bool RebootRequired
		{
			get
			{
				return rebootrequired;
			}
			set
			{
				rebootrequired = value;
			}
		}
		
		[Mutator]
		public virtual bool BackupFiles
		{
			get
			{
				return backupfiles;
			}
			set
			{
				backupfiles = value;
			}
		}
		
		[Mutator]
		public virtual IApplication Application
		{
			get
			{
				return application;
			}
			set
			{
				application = value;
			}
		}
		
		[Mutator]
		public virtual ICompany Company
		{
			get
			{
				return company;
			}
			set
			{
				company = value;
			}
		}

		[Mutator]
		public virtual NullableDateTime CreateDate
		{
			get
			{
				return createdate;
			}
			set
			{
				createdate = value;
			}
		}
		
		[Mutator]
		public virtual string CreatedBy
		{
			get
			{
				return createdby;
			}
			set
			{
				createdby = value;
			}
		}
		
		[Mutator]
		public virtual NullableDateTime LastUpdate
		{
			get
			{
				return lastupdate;
			}
			set
			{
				lastupdate = value;
			}
		}

		[Mutator]
		public virtual IList ManifestItems
		{
			get
			{
				return manifestItems;
			}
			set
			{
				manifestItems = value;
			}
		}
		
		[Mutator]
		public void AddItem(IManifestItem item)
		{
			// Adds without the null check that Category.AddItem makes, relying on a constructor or
			// the ManifestItems setter to have supplied a list.
			this.manifestItems.Add(item);
		}

		[Mutator]
		public void RemoveItem(IManifestItem item)
		{
			// With the constructors' ArrayList, removing an absent item does nothing, and only the
			// first equal entry is removed.
			this.manifestItems.Remove(item);
		}
	}
}
