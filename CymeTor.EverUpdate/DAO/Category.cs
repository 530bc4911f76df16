/*
 * Represents one category record as an EditableObject that implements ICategory, with the parent
 * link held as a plain id and an optional list of manifest items. Instances come from stored
 * values with a key, from a name and company id, or empty. The item list is created only when
 * AddItem runs or ManifestItems is assigned.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CymeTor.EverUpdate.Facade;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;
using Ojb.Net.Facade.Persist;


namespace CymeTor.EverUpdate.DAO
{
	[Serializable]
	public class Category : EditableObject, ICategory
	{
		private string name;
        /// <summary>
        /// Integer id of the parent category; no parent object is held, and it stays 0 when the
        /// name-and-company constructor is used.
        /// </summary>
        private int parentid;
        private int companyid;
        private NullableDateTime createdate;
      	private NullableDateTime lastupdate;
      	/// <summary>
      	/// No constructor creates this list, so it is null until ManifestItems is assigned or
      	/// AddItem runs.
      	/// </summary>
      	private IList manifestItems;
      
    public Category()
    { }
      
      protected Category(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		
		public Category(int primaryKey, string name, int parentid, int companyid, NullableDateTime createdate, NullableDateTime lastupdate) : base (primaryKey)
		{
			this.name = name;
			this.parentid = parentid;
			this.createdate = createdate;
			this.lastupdate = lastupdate;
			this.companyid = companyid;
		}

		public Category(string name, int companyid)
		{
			this.name = name;
			this.companyid = companyid;
			this.createdate = DateTime.Now;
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
		public virtual int ParentId
		{
			get
			{
				return parentid;
			}
			set
			{
				parentid = value;
			}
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
		
		/// <summary>
		/// Creates the list if ManifestItems has never been assigned.
		/// </summary>
		[Mutator]
		public void AddItem(IManifestItem item)
		{
			if (this.manifestItems == null) this.manifestItems = new ArrayList();
			this.manifestItems.Add(item);
		}

		[Mutator]
		public void RemoveItem(IManifestItem item)
		{
			// Unlike AddItem, this does not create the list, so ManifestItems must be assigned or
			// an item added before this is called.
			this.manifestItems.Remove(item);
		}
	}
}
