/*
 * Creates, finds, counts and totals manifest items through the persistence base class. New items
 * are built in memory with the company, the type number turned into text, and LastUpdate set to
 * local time; nothing is saved until Update is called. Byte totals run a sum over the filesize
 * field as a DataSet query and treat a missing set or a null sum as 0. The file-name lookup
 * narrows by company and file name in the query, then checks categories in memory.
 */
namespace CymeTor.EverUpdate.Facade
{
	using System;
	using System.Collections;
	using Ojb.Net.Facade.NullableTypes;
	using Ojb.Net.Facade.Persist;
	using Ojb.Net.Facade.Po;
	using Ojb.Net.Facade.Query;

	using CymeTor.EverUpdate.DAO;

	[TransactionAttribute(TransactionOption.Required)]
	public class ManifestItemFacade : AbstractFacade
	{		

		public ManifestItemFacade()
		{

		}

		#region OTHER
		/// <summary>
		/// The type number is stored in its decimal text form, so 3 becomes "3". Name is left as
		/// the constructor sets it.
		/// </summary>
		public CymeTor.EverUpdate.DAO.IManifestItem NewManifestItem(CymeTor.EverUpdate.DAO.ICompany company, int type)
		{
			IManifestItem manItem = new CymeTor.EverUpdate.DAO.ManifestItem(company, type.ToString());
			manItem.LastUpdate = DateTime.Now;
			return manItem;
		}

		public CymeTor.EverUpdate.DAO.IManifestItem NewManifestItem(CymeTor.EverUpdate.DAO.ICompany company, string name, int type)
		{
			IManifestItem manItem = new CymeTor.EverUpdate.DAO.ManifestItem(company, type.ToString());
			manItem.Name = name;
			manItem.LastUpdate = DateTime.Now;
			return manItem;
		}

		/// <summary>
		/// The company is looked up by key first, and the result is passed on without a check.
		/// </summary>
		public CymeTor.EverUpdate.DAO.IManifestItem NewManifestItem(int companyId, string name, int type)
		{
			CompanyFacade mgr = new CompanyFacade();
			IManifestItem manItem = new CymeTor.EverUpdate.DAO.ManifestItem(mgr.FindByPK(companyId), type.ToString());
			manItem.Name = name;
			manItem.LastUpdate = DateTime.Now;
			return manItem;
		}

		#endregion OTHER
		
		#region FINDERS
		public IList FindByName(string name)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("name", name);
			return this._FindByCriteria(typeof(ManifestItem), criteria);
		}

		public CymeTor.EverUpdate.DAO.IManifestItem FindByPK(int primaryKey)
		{
			return (CymeTor.EverUpdate.DAO.IManifestItem)_FindByPK(typeof(ManifestItem), primaryKey);
		}

		/// <summary>
		/// Returns the first item, in query order, that has a category with the given primary key,
		/// or null when none match. For example, if item X has categories 2 and 5 and item Y has
		/// category 5, a categoryId of 5 returns X.
		/// </summary>
		public CymeTor.EverUpdate.DAO.IManifestItem FindByFileNameAndCategory(int companyId, string fileName, int categoryId)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("companyid", companyId);
			criteria.AddEqualTo("filename", fileName);

			IList items = this._FindByCriteria(typeof(ManifestItem), criteria);

			foreach(ManifestItem item in items)
			{
				if(item.Categories.Count > 0)
				{
					foreach(Category cat in item.Categories)
					{
						// The key is unboxed to int, so it must be stored as an int.
						if((int)cat.PrimaryKey[0] == categoryId)
						{
							return item;
						}
					}
				}
			}

			return null;
		}

		public IList FindByCriteria(Criteria criteria)
		{
			return this._FindByCriteria(typeof(ManifestItem), criteria);
		}
		public IList FindAll()
		{
			Criteria criteria = new Criteria();
			criteria.AddNotNull("id");

			return this._FindAll(typeof(ManifestItem), criteria);
		}

		public IList FindDistinctByCriteria(Criteria criteria)
		{
			return this._FindDistinctByCriteria(typeof(ManifestItem), criteria, true);
		}

		/// <summary>
		/// Adds a not-null id condition to the caller's criteria, then reads the single sum cell
		/// from the first row of the first table.
		/// </summary>
		public long GetTotalFileBytes(Criteria criteria)
		{
			criteria.AddNotNull("id");

			System.Data.DataSet set = Ojb.Net.Facade.Query.QueryFacade.FindDataSet(typeof(IManifestItem), criteria, new string[]{"sum(filesize)"});
			
			if(set == null)
				return 0;
			
			object obj = set.Tables[0].Rows[0].ItemArray.GetValue(0);

			// SQL returns a null sum when no rows match, and that becomes 0 here. Any other value
			// is converted to a long through its string form.
			long totalSize = (obj is System.DBNull)? 0 : Convert.ToInt64(obj.ToString());

			return totalSize;
		}
		/// <summary>
		/// The empty criteria receives only the not-null id condition, which gives the total over
		/// all items.
		/// </summary>
		public long GetTotalFileBytes()
		{
			Criteria criteria = new Criteria();
			return this.GetTotalFileBytes(criteria);
		}

		/// <summary>
		/// Runs the same sum query filtered on createdby, without the not-null id condition.
		/// </summary>
		public long GetTotalFileBytesForUser(string userId)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("createdby", userId);

			System.Data.DataSet set = Ojb.Net.Facade.Query.QueryFacade.FindDataSet(typeof(IManifestItem), criteria, new string[]{"sum(filesize)"});
			
			if(set == null)
				return 0;
			
			object obj = set.Tables[0].Rows[0].ItemArray.GetValue(0);

			long totalSize = (obj is System.DBNull)? 0 : Convert.ToInt64(obj.ToString());

			return totalSize;
		}

		/// <summary>
		/// Runs the same sum query filtered on companyid, again without the not-null id condition.
		/// </summary>
		public long GetTotalFileBytesForCompany(int companyId)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("companyid", companyId);

			System.Data.DataSet set = Ojb.Net.Facade.Query.QueryFacade.FindDataSet(typeof(IManifestItem), criteria, new string[]{"sum(filesize)"});
			
			if(set == null)
				return 0;
			
			object obj = set.Tables[0].Rows[0].ItemArray.GetValue(0);

			long totalSize = (obj is System.DBNull)? 0 : Convert.ToInt64(obj.ToString());

			return totalSize;
		}

		public int GetCount(Criteria criteria)
		{
			criteria.AddNotNull("id");

			return this._GetCount(typeof(ManifestItem), criteria);
		}

		public int GetCountForCompany(int companyId)
		{
			Criteria crit = new Criteria();
			crit.AddEqualTo("companyid", companyId);
			return this._GetCount(typeof(ManifestItem), crit);
			
		}

		public int GetCountForUser(string userId)
		{
			Criteria crit = new Criteria();
			crit.AddEqualTo("createdby", userId);
			return this._GetCount(typeof(ManifestItem), crit);
			
		}


		#endregion FINDERS
		
		#region CRUD
		
		public void Delete(ManifestItem manifestItem)
		{
			this._Delete(manifestItem);
		}		
		
		
		public void Update(ManifestItem manifestItem)
		{
			this._Update(manifestItem);
		}

		#endregion CRUD
		
	}
}
