using System;
using System.Collections;
using Ojb.Net.Facade;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.Query;
using CymeTor.EverUpdate.DAO;
using System.Data;
using System.Collections.Generic;
using CymeTor.EverUpdate.ItemManagement;

namespace CymeTor.EverUpdate.Facade
{
    /// <summary>
    /// This facade class can be used for the Category class.  You don't have to use it,
    ///  but it might be useful to have it here to improve your efficiency.
    /// Change this per the company's coding standard.
    /// </summary>
    [TransactionAttribute(TransactionOption.RequiresNew)]
    public class CategoryFacade : AbstractFacade
    {
        public CategoryFacade()
            : base()
        {
        }

        #region Create, Retreive, Update, Delete methods.
        /// <summary>
        /// Builds a new Category
        /// </summary>
        /// <returns>A new category object</returns>
        /// <remarks>
        /// This is simply the business object rather than the actual interface object.  This is
        /// used for setup of something that is supposed to be new. You know that in the database
        /// there is no such identity.
        /// </remarks>
        public ICategory NewCategory(string name, int companyId)
        {

            // Built with no ParentId set, so the category starts at whatever the Category
            // constructor gives as its parent.
            ICategory iCat = new Category(name, companyId);
            iCat.LastUpdate = DateTime.Now;
            return iCat;
        }

        public ICategory NewCategory(string name, int parentId, int companyId)
        {

            ICategory iCat = new Category(name, companyId);
            iCat.ParentId = parentId;
            iCat.LastUpdate = DateTime.Now;
            return iCat;
        }

        /// <summary>
        /// Ordered by parent id then id so parents with lower ids come before their children's
        /// groups; callers building a tree rely on this order.
        /// </summary>
        public IList GetTreeByCompany(int comp)
        {
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("companyId", comp);
            criteria.AddOrderBy("parentid");
            criteria.AddOrderBy("id");
            return _FindByCriteria(typeof(Category), criteria);
        }

        #region DataView retrievals

        /// <summary>
        /// Default view of a category's items: sorted ascending by file name.
        /// </summary>
        public DataView GetSortedItemDataSource(int companyId, int catId)
        {
            return GetSortedItemDataSource(companyId, catId, "FileName", "ASC");
        }

        /// <summary>
        /// Only File, LockedFile and Assembly items are listed. Rows are grouped in a SortedList by
        /// the chosen column, so items that share a value are all listed. An unknown
        /// sortColumn puts no rows in the list and the table comes back empty.
        /// </summary>
        public DataView GetSortedFileItemDataSource(int companyId, int catId, string sortColumn, string sortOrder)
        {
            Criteria criteria = new Criteria();
            // This criteria is built but never passed to a query; only the category found by key
            // decides the rows.
            criteria.AddEqualTo("companyid", companyId);

            ICategory iCat = null;
            //Clear the cache to ensure good sorting
            this.ClearAppDomainAndContextCache();
            if (catId != 0)
            {
                iCat = this.FindByPK(catId);
                // GetRealObject turns the proxy from FindByPK into the loaded object before its
                // ManifestItems are read.
                iCat = (ICategory) GetRealObject(iCat);
            }

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("FileName", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Size", typeof(int)));
            dataTable.Columns.Add(new DataColumn("LastUpdate", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Version", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TargetLocation", typeof(string)));

            DataRow dr;
            if (iCat != null)
            {
                IList items = iCat.ManifestItems;
                SortedList sl = new SortedList();
                for (int i = 0; i < items.Count; i++)
                {
                    // A row is created for every item, but only file-like items are filled and
                    // stored; the rest are dropped without being added to the table.
                    dr = dataTable.NewRow();
                    IManifestItem item = (IManifestItem)items[i];
                    int itemType = Convert.ToInt32(item.Type);
                    if (itemType == Convert.ToInt32(CymeTor.EverUpdate.DAO.Lightweights.ItemType.File) ||
                        itemType == Convert.ToInt32(CymeTor.EverUpdate.DAO.Lightweights.ItemType.LockedFile) ||
                        itemType == Convert.ToInt32(CymeTor.EverUpdate.DAO.Lightweights.ItemType.Assembly)
                        )
                    {
                        dr[0] = item.FileName;
                        dr[1] = item.FileSize;
                        // Shown as local short date and time text, so sorting on this column must
                        // use the DateTime key, not this string.
                        dr[2] = item.LastUpdate == null ? "" : item.LastUpdate.Value.ToShortDateString() + " " + item.LastUpdate.Value.ToShortTimeString();
                        dr[3] = item.Version;
                        dr[4] = item.TargetPath;
                        switch (sortColumn)
                        {
                            case "FileName":
                                AddRow(sl, item.FileName, dr);
                                break;
                            case "FileSize":
                                AddRow(sl, item.FileSize == null ? 0L : item.FileSize.Value, dr);
                                break;
                            case "LastUpdate":
                                AddRow(sl, item.LastUpdate == null ? DateTime.MinValue : item.LastUpdate.Value, dr);
                                break;
                            case "Version":
                                AddRow(sl, item.Version, dr);
                                break;
                            case "TargetLocation":
                                AddRow(sl, item.TargetPath, dr);
                                break;
                        }
                    }
                }
                ArrayList rows = new ArrayList();
                foreach (ArrayList sameValue in sl.Values) rows.AddRange(sameValue);
                // Only "asc", in any case, gives ascending order; any other value gives
                // descending. sortOrder must not be null.
                if (sortOrder.ToLower().Equals("asc"))
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        dataTable.Rows.Add((DataRow)rows[i]);
                    }

                }
                else
                {
                    for (int i = rows.Count - 1; i >= 0; i--)
                    {
                        dataTable.Rows.Add((DataRow)rows[i]);
                    }

                }

            }

            return new DataView(dataTable);
        }

        private static void AddRow(SortedList sl, object key, DataRow dr)
        {
            if (!sl.ContainsKey(key)) sl[key] = new ArrayList();
            ((ArrayList)sl[key]).Add(dr);
        }
        /// <summary>
        /// Provides a single method to get a "design-time" dataset for use with the asp.net repeater control.
        /// This method properly builds up a DataSet dynamically manipulated to return fields as typed by the original
        /// object.
        /// </summary>
        /// <param name="companyId">The companyId to use to build the design time dataset.</param>
        /// <param name="catId">The catId to get the children for.</param>
        /// <returns>Returns a "design-time" DataSet for use with the asp.net Repeater control.</returns>
        public DataView GetSortedItemDataSource(int companyId, int catId,
            string sortColumn, string sortOrder)
        {
            //Set the criteria filter...
            CategoryFacade catFacade = new CategoryFacade();

            Criteria criteria = new Criteria();
            criteria.AddEqualTo("companyid", companyId);


            ICategory iCat = null;
            // The cache is cleared on a separate facade instance before it loads the category, so
            // the items come back fresh from the database.
            catFacade.ClearAppDomainAndContextCache();
            if (catId != 0)
            {
                iCat = catFacade.FindByPK(catId);
                iCat = (ICategory)AbstractFacade.GetRealObject(iCat);
            }


            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("ID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Name", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Type", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Version", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SCMVersion", typeof(string)));
            dataTable.Columns.Add(new DataColumn("FileName", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Size", typeof(int)));
            dataTable.Columns.Add(new DataColumn("LastUpdate", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CreateDate", typeof(string)));
            dataTable.Columns.Add(new DataColumn("TargetLocation", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ItemType", typeof(CymeTor.EverUpdate.DAO.Lightweights.ItemType)));

            if (iCat != null)
            {
                // The item collection may itself be a proxy, so it is resolved before Count and
                // indexing are used.
                IList items = (IList)AbstractFacade.GetRealObject(iCat.ManifestItems);

                if (items.Count > 0)
                {
                    SortableManifestItem[] sortableItems = new SortableManifestItem[items.Count];
                    for (int i = 0; i < items.Count; i++)
                    {
                        sortableItems[i] = new SortableManifestItem(sortColumn,(IManifestItem)items[i]);
                    }
                    //Now use the array sort method to sort.
                    Array.Sort(sortableItems);

                    //Now model the dataset to match our sorted array.
                    if (sortOrder.ToLower().Equals("asc"))
                    {
                        for (int i = 0; i < sortableItems.Length; i++ )
                        {
                            dataTable.Rows.Add(BuildItemDataRow(dataTable,sortableItems[i].ManifestItem));
                        }
                    }
                    else
                    {
                        // Descending order is the ascending array read backwards.
                        for (int i = sortableItems.Length - 1; i >= 0; i--)
                        {
                            dataTable.Rows.Add(BuildItemDataRow(dataTable, sortableItems[i].ManifestItem));
                        }
                    }
                }
            }
            return new DataView(dataTable);            
        }

        /// <summary>
        /// Nullable fields are mapped so the row holds DBNull for a missing size and an empty
        /// string for a missing date instead of throwing.
        /// </summary>
        private DataRow BuildItemDataRow(DataTable dt, IManifestItem item)
        {
            DataRow dr = dt.NewRow();
            dr[0] = item.PrimaryKey[0];
            dr[1] = item.Name;
            dr[2] = item.Type;
            dr[3] = item.Version;
            dr[4] = item.SCMVersion;
            dr[5] = item.FileName;
            if (item.FileSize != null)
                dr[6] = item.FileSize;
            else
                dr[6] = DBNull.Value;
            if (item.LastUpdate != null)
                dr[7] = item.LastUpdate.Value.ToShortDateString() + " " + item.LastUpdate.Value.ToShortTimeString();
            else
                dr[7] = "";
            if (item.CreateDate != null)
                dr[8] = item.CreateDate.Value.ToShortDateString() + " " + item.CreateDate.Value.ToShortTimeString();
            else
                dr[8] = "";
            //If it's a registry type, just display the target since there's no other data available.
            if (item.RegistryTarget != null)
                dr[9] = item.RegistryTarget.Replace(@"\",@"\ ");
            else
                dr[9] = item.TargetPath;
            
            dr[10] = item.ItemType;
            return dr;

        }


        #endregion
        /// <summary>
        /// Finds a specific Category by name.  
        /// </summary>
        /// <param name="name">the name of the Category.</param>
        /// <returns>The Category identified by the name passed in.</returns>
        public IList FindByName(string name)
        {
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("name", name);
            return this._FindByCriteria(typeof(Category), criteria);
        }

        /// <summary>
        /// Returns only direct children; deeper descendants need further calls.
        /// </summary>
        public IList FindChildren(int primaryKey)
        {
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("parentid", primaryKey);
            return this._FindByCriteria(typeof(Category), criteria);
        }
        /// <summary>
        /// Finds a specific Category by primary key.  
        /// </summary>
        /// <param name="primaryKey">the specific Category id of the record you want to find.</param>
        /// <returns>The record identified by the primary key passed in.</returns>
        public ICategory FindByPK(int primaryKey)
        {
            return (ICategory)this._FindByPK(typeof(Category), primaryKey);
        }

        /// <summary>
        /// Finds a list of Categorys based on the criteria given.
        /// </summary>
        /// <param name="criteria">The criteria you wish to filter by. </param>
        /// <returns>the list of Categorys that match the criteria given.</returns>
        public IList FindByCriteria(Criteria criteria)
        {
            return _FindByCriteria(typeof(Category), criteria);
        }

        /// <summary>
        /// Finds all Category
        /// </summary>
        /// <returns>All records in the Category table.</returns>
        public IList FindAll()
        {
            Criteria criteria = new Criteria();
            criteria.AddNotNull("id");
            return this._FindAll(typeof(Category), criteria);
        }

        public IList FindDistinctByCriteria(Criteria criteria)
        {
            return _FindDistinctByCriteria(typeof(Category), criteria, true);
        }

        public int GetCount(Criteria criteria)
        {
            // Changes the criteria passed in by adding the id condition.
            criteria.AddNotNull("id");
            return _GetCount(typeof(Category), criteria);
        }

        public void Delete(Category category)
        {
            this._Delete(category);
        }

        public void Update(Category category)
        {
            this._Update(category);
        }
    }

    #endregion
    
}
