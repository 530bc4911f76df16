/*
 * Builds, looks up, counts and saves manifests and their items through the persistence base class,
 * and turns them into DataView tables for display. New manifests are created in memory with
 * LastUpdate set to local time, and they are not written here; they reach storage only when passed
 * to Update. The item view wraps each manifest item in a SortableManifestItem tied to the chosen
 * column, sorts that array, and then walks it forwards or backwards to set the order. The manifest
 * view runs a Criteria query and copies each result into a fixed column layout.
 */
namespace CymeTor.EverUpdate.Facade
{
	using System;
	using System.Collections;
	using System.Data;
	using Ojb.Net.Facade.NullableTypes;
	using Ojb.Net.Facade.Persist;
	using Ojb.Net.Facade.Po;
	using Ojb.Net.Facade.Query;

	using CymeTor.EverUpdate.DAO;
	using CymeTor.EverUpdate.DAO.Lightweights;
	using Manifest = CymeTor.EverUpdate.DAO.Manifest;
	using ManifestItem = CymeTor.EverUpdate.DAO.ManifestItem;

	[TransactionAttribute(TransactionOption.Required)]
	public class ManifestFacade : AbstractFacade
	{		

		public ManifestFacade()
		{

		}

		#region OTHER
		public CymeTor.EverUpdate.DAO.IManifest NewManifest(CymeTor.EverUpdate.DAO.IApplication application, CymeTor.EverUpdate.DAO.ICompany company, string version, string finalVersion, string name, string description, long packageSize, bool rebootRequired, string userId)
		{
			IManifest manifest = new CymeTor.EverUpdate.DAO.Manifest(application, company, version, finalVersion, name, description, packageSize, rebootRequired, userId);
			manifest.LastUpdate = DateTime.Now;
			return manifest;
		}

		/// <summary>
		/// Works like the object overload, but it first resolves the application and the company by
		/// primary key through their own facades. Whatever those lookups return goes straight to
		/// the Manifest constructor without a check.
		/// </summary>
		public CymeTor.EverUpdate.DAO.IManifest NewManifest(int applicationId, int companyId, string version, string finalVersion, string name, string description, long packageSize, bool rebootRequired, string userId)
		{
			ApplicationFacade appMgr = new ApplicationFacade();
			CompanyFacade compMgr = new CompanyFacade();

			IManifest manifest = new CymeTor.EverUpdate.DAO.Manifest(appMgr.FindByPK(applicationId), compMgr.FindByPK(companyId), version, finalVersion, name, description, packageSize, rebootRequired, userId);
			manifest.LastUpdate = DateTime.Now;
			return manifest;
		}

		/// <summary>
		/// Changes only the in-memory manifest. Nothing here writes to storage, so a later Update
		/// is needed for the change to be saved.
		/// </summary>
		public void AssignManifestItemToManifest(CymeTor.EverUpdate.DAO.IManifest manifest, CymeTor.EverUpdate.DAO.IManifestItem manifestItem)
		{
			manifest.AddItem(manifestItem);
		}

		public void RemoveManifestItemFromManifest(CymeTor.EverUpdate.DAO.IManifest manifest, CymeTor.EverUpdate.DAO.IManifestItem manifestItem)
		{
			manifest.RemoveItem(manifestItem);
		}

		/// <summary>
		/// These short overloads sort by the FileName column in ascending order.
		/// </summary>
		public DataView GetSortedManifestItemsDataSource(int manifestPrimaryKey)
		{
			return this.GetSortedManifestItemsDataSource(manifestPrimaryKey, "FileName", "ASC");
		}

		public DataView GetSortedManifestItemsDataSource(CymeTor.EverUpdate.DAO.IManifest manifest)
		{
			return this.GetSortedManifestItemsDataSource(manifest, "FileName", "ASC");
		}


		/// <summary>
		/// A key of 0 skips the lookup and yields an empty view that still has all of its columns.
		/// The AppDomain and context cache is cleared before the lookup on every call, even when
		/// the key is 0.
		/// </summary>
		public DataView GetSortedManifestItemsDataSource(int manifestPrimaryKey, string sortColumn, string sortOrder)
		{		
			CymeTor.EverUpdate.DAO.IManifest manifest = null;
			this.ClearAppDomainAndContextCache();
			
			if(manifestPrimaryKey != 0)
			{
				manifest = this.FindByPK(manifestPrimaryKey);
			}

			return this.GetSortedManifestItemsDataSource(manifest, sortColumn, sortOrder);
		}

		public DataView GetSortedManifestItemsDataSource(CymeTor.EverUpdate.DAO.IManifest manifest, string sortColumn, string sortOrder)
		{		
			DataTable dt = new DataTable();
			dt.Columns.Add(new DataColumn("ID", typeof(int)));
			dt.Columns.Add(new DataColumn("Name", typeof(string)));
			dt.Columns.Add(new DataColumn("Type", typeof(string)));
			dt.Columns.Add(new DataColumn("Version", typeof(string)));
			dt.Columns.Add(new DataColumn("SCMVersion", typeof(string)));
			dt.Columns.Add(new DataColumn("FileName", typeof(string)));
			dt.Columns.Add(new DataColumn("Size", typeof(int)));
			dt.Columns.Add(new DataColumn("LastUpdate", typeof(string)));
			dt.Columns.Add(new DataColumn("CreateDate", typeof(string)));
			dt.Columns.Add(new DataColumn("TargetLocation", typeof(string)));
			dt.Columns.Add(new DataColumn("ItemType", typeof(ItemType)));
			
			// A null manifest, or one with no items, leaves the table with its columns but no
			// rows.
			if(manifest != null)
			{
				IList items = manifest.ManifestItems;
				
				if(items.Count > 0)
				{
					// Each wrapper pairs an item with sortColumn, and Array.Sort orders the
					// wrappers by their own comparison. The manifest's item list itself is not
					// reordered.
					CymeTor.EverUpdate.ItemManagement.SortableManifestItem[] itemArray;
					
					// add all the items to our sorter utility
					itemArray = new CymeTor.EverUpdate.ItemManagement.SortableManifestItem[items.Count];
					
					for(int i=0; i<items.Count; i++)
					{
						itemArray[i] = new CymeTor.EverUpdate.ItemManagement.SortableManifestItem(sortColumn, (CymeTor.EverUpdate.DAO.IManifestItem)items[i]);
					}
					Array.Sort(itemArray);

					// Only "asc", in any letter case, keeps the sorted order. Any other value
					// walks the sorted array backwards: items sorted A, B, C come out C, B, A for
					// "desc" and also for a blank string.
					if(sortOrder.ToLower().Equals("asc"))
					{
						for(int j=0; j<itemArray.Length; j++)
						{
							dt.Rows.Add(this.BuildItemDataRow(dt, itemArray[j].ManifestItem));
						}
					}
					else
					{
						for(int j=itemArray.Length-1; j>=0; j--)
						{
							dt.Rows.Add(this.BuildItemDataRow(dt, itemArray[j].ManifestItem));
						}
					}
				}
			}

			return new DataView(dt);
		}

		/// <summary>
		/// Creates a row that has the table's schema but does not add it; the caller adds it.
		/// Values are set by index, so they must stay in the same order as the columns added in
		/// GetSortedManifestItemsDataSource.
		/// </summary>
		private DataRow BuildItemDataRow(DataTable dt, CymeTor.EverUpdate.DAO.IManifestItem item)
		{
			DataRow row = dt.NewRow();

			// The ID column takes the first element of the item's primary key, reached through the
			// IPersistable cast.
			row[0] = ((Ojb.Net.Framework.Po.IPersistable)item).PrimaryKey[0];
			row[1] = item.Name;
			row[2] = item.Type;
			row[3] = item.Version;
			row[4] = item.SCMVersion;
			row[5] = item.FileName;
			// A missing file size is shown as 0 rather than DBNull.
			row[6] = (item.FileSize == null)? 0 : item.FileSize;
			if(item.LastUpdate != null)
			{
				// Each date becomes text in the current culture's short date and short time
				// formats, joined by a space. A missing date becomes an empty string.
				row[7] = item.LastUpdate.Value.ToShortDateString() + " " + item.LastUpdate.Value.ToShortTimeString();
			}
			else
				row[7] = "";
			
			if(item.CreateDate != null)
				row[8] = item.CreateDate.Value.ToShortDateString() + " " + item.CreateDate.Value.ToShortTimeString();
			else
				row[8] = "";

			// The target column uses the registry target when one is set and falls back to the
			// file path otherwise.
			if(item.RegistryTarget != null)
			{
				row[9] = item.RegistryTarget;
			}
			else
				row[9] = item.TargetPath;
			row[10] = item.ItemType;

			return row;
		}

		#endregion OTHER
		
		#region FINDERS
		public IList FindByName(string name)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("name", name);
			return this._FindByCriteria(typeof(Manifest), criteria);
		}

		public CymeTor.EverUpdate.DAO.IManifest FindByPK(int primaryKey)
		{
			return (CymeTor.EverUpdate.DAO.IManifest)_FindByPK(typeof(Manifest), primaryKey);
		}

		/// <summary>
		/// Filters on the AppId field only; unlike FindAll, it adds no not-null id condition.
		/// </summary>
		public IList GetByApp(int appId)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("AppId", appId);

			return this._FindByCriteria(typeof(Manifest), criteria);
		}

		public IList FindByCriteria(Criteria criteria)
		{
			return this._FindByCriteria(typeof(Manifest), criteria);
		}
		/// <summary>
		/// The only condition is a not-null id, which selects every manifest that has an id.
		/// </summary>
		public IList FindAll()
		{
			Criteria criteria = new Criteria();
			criteria.AddNotNull("id");

			return this._FindAll(typeof(Manifest), criteria);
		}

		public IList FindDistinctByCriteria(Criteria criteria)
		{
			return this._FindDistinctByCriteria(typeof(Manifest), criteria, true);
		}

		
		/// <summary>
		/// The not-null id condition is added to the caller's Criteria object itself, so that
		/// object still carries the extra condition after the call.
		/// </summary>
		public int GetCount(Criteria criteria)
		{
			criteria.AddNotNull("id");

			return this._GetCount(typeof(Manifest), criteria);
		}

		/// <summary>
		/// Counts by company id alone, without the not-null id condition that GetCount adds.
		/// </summary>
		public int GetCountForCompany(int companyId)
		{
			Criteria crit = new Criteria();
			crit.AddEqualTo("companyid", companyId);
			return this._GetCount(typeof(Manifest), crit);
			
		}

		public int GetCountForUser(string userId)
		{
			Criteria crit = new Criteria();
			crit.AddEqualTo("createdby", userId);
			return this._GetCount(typeof(Manifest), crit);
			
		}


		#endregion FINDERS
		
		#region CRUD
		
		public void Delete(Manifest manifest)
		{
			this._Delete(manifest);
		}		
		
		
		public void Update(Manifest manifest)
		{
			this._Update(manifest);
		}

		#endregion CRUD

		/// <summary>
		/// The flag passed to AddOrderBy is false only when order equals "DESC" in any letter case.
		/// For example, "desc" passes false, while "asc" or "Down" pass true.
		/// </summary>
		public DataView GetDataSource(int companyId, string sortCol, string order)
		{
			Criteria criteria = new Criteria();

			criteria.AddEqualTo("companyid", companyId);
			criteria.AddOrderBy(sortCol, !order.ToUpper().Equals("DESC"));
			
			return this.GetDataSource(criteria);
		}

		/// <summary>
		/// The string is passed to AddOrderBy by itself, so it names the field to sort by and uses
		/// AddOrderBy's default direction. No company filter is applied.
		/// </summary>
		public DataView GetDataSource(string sortOrder) 
		{
			Criteria criteria = new Criteria();
			criteria.AddOrderBy(sortOrder);

			return this.GetDataSource(criteria);
		}

		/// <summary>
		/// Runs FindByCriteria and copies each manifest into one row. The whole Application and
		/// Company objects are stored in their own columns next to their ids.
		/// </summary>
		public DataView GetDataSource(Criteria criteria) 
		{
			DataTable dt  = new DataTable();

			dt.Columns.Add(new DataColumn("Id", typeof(int)));
			dt.Columns.Add(new DataColumn("CompanyId", typeof(int)));
			dt.Columns.Add(new DataColumn("AppId", typeof(int)));
			dt.Columns.Add(new DataColumn("Version", typeof(string)));
			dt.Columns.Add(new DataColumn("FinalVersion", typeof(string)));
			dt.Columns.Add(new DataColumn("Name", typeof(string)));
			dt.Columns.Add(new DataColumn("Description", typeof(string)));
			dt.Columns.Add(new DataColumn("PackageSize", typeof(long)));
			dt.Columns.Add(new DataColumn("SCMVersion", typeof(string)));
			dt.Columns.Add(new DataColumn("RebootRequired", typeof(bool)));
			dt.Columns.Add(new DataColumn("BackupFiles", typeof(bool)));
			dt.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("LastUpdate", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("Application", typeof(CymeTor.EverUpdate.DAO.Application)));
			dt.Columns.Add(new DataColumn("Company", typeof(CymeTor.EverUpdate.DAO.Company)));

			
			// Rows are added in the order the query returns them, so any sorting must already be
			// part of the criteria.
			IList items = this.FindByCriteria(criteria);

			foreach(Manifest item in items)
			{				
				DataRow row = dt.NewRow();
				row[0] = item.PrimaryKey[0];
				row[1] = item.CompanyId;
				row[2] = item.AppId;
				row[3] = item.Version;
				row[4] = item.FinalVersion;
				row[5] = item.Name;
				row[6] = item.Description;
				row[7] = item.PackageSize;
				row[8] = item.SCMVersion;
				row[9] = item.RebootRequired;
				row[10] = item.BackupFiles;
				row[11] = item.CreateDate.Value;
				row[12] = item.LastUpdate.Value;
				row[13] = item.Application;
				row[14] = item.Company;
				
				dt.Rows.Add(row);
			}

			return new DataView(dt);
		}
		
	}
}
