/*
 * Represents one manifest item record as an EditableObject that implements IManifestItem: the
 * action to take, its target, the file or registry target it uses, its sequence and its
 * categories. The item type is stored as a string and exposed both raw through Type and as the
 * ItemType enum, which converts on each access. Nullable wrappers let sequence and file size stay
 * unset rather than read as 0. The category list is created on demand by AddCategory.
 */
using System;
using System.Collections;
using CymeTor.EverUpdate.Facade;
using CymeTor.EverUpdate.DAO.Lightweights;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;

namespace CymeTor.EverUpdate.DAO
{
	[Serializable]
	public class ManifestItem : EditableObject, IManifestItem
	{
		private int companyid;
		private string name;
		private string action;
		/// <summary>
		/// Text form of the item type; both Type and ItemType write here, so the two always agree.
		/// </summary>
		private string type;
		private NullableInt32 sequence;
		private string version;
		private string scmversion;
		private string registrytarget;
		private NullableInt64 filesize;
		private string filename;
		private string targetpath;
		private string args;
		private string createdby;
		private NullableDateTime createdate;
		private NullableDateTime lastupdate;
		
		/// <summary>
		/// Reference to the owning company, separate from companyid; only the company-and-type
		/// constructor or the setter fills it.
		/// </summary>
		private ICompany company;
		
		private IList categories;

		public ManifestItem()
		{}
		
		protected ManifestItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		
		/// <summary>
		/// Stored-record constructor; the company reference and the category list stay null.
		/// </summary>
		public ManifestItem(int primaryKey, int companyid, string name, string action, string type, NullableInt32 sequence, string version, string scmversion,
			string registrytarget, NullableInt64 filesize, string fileName, string targetPath, string args, string createdBy, NullableDateTime createdate, NullableDateTime lastupdate) : base (primaryKey)
		{
			this.companyid = companyid;
			this.name = name;
			this.action = action;
			this.type = type;
			this.sequence = sequence;
			this.version = version;
			this.scmversion = scmversion;
			this.registrytarget = registrytarget;
			this.filesize = filesize;
			this.filename = fileName;
			this.targetpath = targetPath;
			this.args = args;
			this.createdby = createdBy;
			this.createdate = createdate;
			this.lastupdate = lastupdate;
		}

		/// <summary>
		/// The type string is not checked against ItemType here, so a bad value surfaces only when
		/// ItemType is read.
		/// </summary>
		public ManifestItem(ICompany company, string type)
		{
			this.company = company;
			this.type = type;
			this.createdate = DateTime.Now;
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
		public virtual string Action
		{
			get
			{
				return action;
			}
			set
			{
				action = value;
			}
		}

		[Mutator]
		public virtual string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public virtual ItemType ItemType
		{
			get
			{
				// Enum.Parse is case-sensitive and throws on a null or unknown name. It also
				// accepts numeric text, so "2" yields the value 2. The parameterless constructor
				// leaves type null, so Type or ItemType must be set before this is read.
				return (ItemType)Enum.Parse(typeof(ItemType), this.type);
			}
			set
			{
				// ToString gives the member name, or digits for a value with no named member;
				// either form parses back to the same value.
				this.type = value.ToString();
			}
		}
		
		[Mutator]
		public virtual NullableInt32 Sequence
		{
			get
			{
				return sequence;
			}
			set
			{
				sequence = value;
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
		public virtual string RegistryTarget
		{
			get
			{
				return registrytarget;
			}
			set
			{
				registrytarget = value;
			}
		}
		
		[Mutator]
		public virtual NullableInt64 FileSize
		{
			get
			{
				return filesize;
			}
			set
			{
				filesize = value;
			}
		}

		[Mutator]
		public virtual string FileName
		{
			get
			{
				return filename;
			}
			set
			{
				filename = value;
			}
		}
		
		[Mutator]
		public virtual string TargetPath
		{
			get
			{
				return targetpath;
			}
			set
			{
				targetpath = value;
			}
		}
		
		[Mutator]
		public virtual string Args
		{
			get
			{
				return args;
			}
			set
			{
				args = value;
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
				this.createdby = value;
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
		public virtual IList Categories
		{
			get
			{
				return categories;
			}
			set
			{
				categories = value;
			}
		}
		
		/// <summary>
		/// Creates the list if Categories has never been assigned.
		/// </summary>
		[Mutator]
		public void AddCategory(ICategory item)
		{
			if (this.categories == null) this.categories = new ArrayList();
			this.categories.Add(item);
		}

		[Mutator]
		public void RemoveCategory(ICategory item)
		{
			// Unlike AddCategory, this does not create the list, so Categories must be assigned or
			// a category added first.
			this.categories.Remove(item);
		}
	}
}
