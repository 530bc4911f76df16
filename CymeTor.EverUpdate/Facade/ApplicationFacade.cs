 using System;
using System.Collections;
using Ojb.Net.Facade;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.Query;
using CymeTor.EverUpdate.DAO;
using System.Data;

namespace CymeTor.EverUpdate.Facade
{
    /// <summary>
    /// This facade class can be used for the Application class.  You don't have to use it,
    ///  but it might be useful to have it here to improve your efficiency.
    /// Change this per the company's coding standard.
    /// </summary>
    [TransactionAttribute(TransactionOption.RequiresNew)]
    public class ApplicationFacade : AbstractFacade
    {
        public ApplicationFacade() : base()
        {
        }

        #region Create, Retreive, Update, Delete methods.
        /// <summary>
        /// Builds a new Application
        /// </summary>
        /// <returns>A new application object</returns>
        /// <remarks>
        /// This is simply the business object rather than the actual interface object.  This is
        /// used for setup of something that is supposed to be new. You know that in the database
        /// there is no such identity.
        /// </remarks>
        public IApplication NewApplication(ICompany company, string name)
        {
            IApplication iApp = new Application(company, name);
            // LastUpdate is stamped with local time at construction; nothing is persisted here,
            // the object still has no database identity.
            iApp.LastUpdate = DateTime.Now;
            return iApp; 
        }

        /// <summary>
        /// Looks the company up by key before building, so a missing company id reaches the
        /// Application constructor as whatever FindByPK returns for an absent row.
        /// </summary>
        public IApplication NewApplication(int companyId, string name)
        {
            CompanyFacade facade = new CompanyFacade();
            IApplication iApp = new Application(facade.FindByPK(companyId), name);
            iApp.LastUpdate = DateTime.Now;
            return iApp;
        }
        /// <summary>
        /// Finds a specific application by name.  
        /// </summary>
        /// <param name="name">the name of the application.</param>
        /// <returns>The application identified by the name passed in.</returns>
        public IList FindByName(string name)
        {
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("name", name);
            return this._FindByCriteria(typeof(Application), criteria);
        }

        /// <summary>
        /// sortOrder is passed straight to the criteria as a property name, so it must name a
        /// mapped field or the query fails.
        /// </summary>
        public IList GetListByCompany(int compId, string sortOrder, bool ascending)
        {
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("companyId", compId);
            criteria.AddOrderBy(sortOrder, ascending);
            return this._FindByCriteria(typeof(Application), criteria);
        }

        /// <summary>
        /// Finds a specific Application by primary key.  
        /// </summary>
        /// <param name="primaryKey">the specific application id of the record you want to find.</param>
        /// <returns>The record identified by the primary key passed in.</returns>
        public IApplication FindByPK(int primaryKey)
        {
            return (IApplication)this._FindByPK(typeof(Application), primaryKey);
        }

        /// <summary>
        /// Finds a list of applications based on the criteria given.
        /// </summary>
        /// <param name="criteria">The criteria you wish to filter by. </param>
        /// <returns>the list of applications that match the criteria given.</returns>
        public IList FindByCriteria(Criteria criteria)
        {
            return _FindByCriteria(typeof(Application), criteria);
        }

        /// <summary>
        /// Finds all application
        /// </summary>
        /// <returns>All records in the Application table.</returns>
        public IList FindAll()
        {
            Criteria criteria = new Criteria();
            // The not-null filter on id stands in for "no filter", so every row with a key is
            // returned.
            criteria.AddNotNull("id");
            return this._FindAll(typeof(Application), criteria);
        }

        public IList FindDistinctByCriteria(Criteria criteria)
        {
            return _FindDistinctByCriteria(typeof(Application), criteria, true);
        }

        /// <summary>
        /// A companyId of zero or less drops the company filter and lists applications of every
        /// company. Any order other than "DESC", in any case, sorts ascending; for example "desc"
        /// and "Desc" both sort descending, while "down" sorts ascending.
        /// </summary>
        public DataView GetDataSource(int companyId, string sortCol, string order)
        {
            Criteria criteria = new Criteria();
            if (companyId > 0)
                criteria.AddEqualTo("companyid", companyId);
            // order must not be null, since ToUpper is called on it directly.
            criteria.AddOrderBy(sortCol, (!order.ToUpper().Equals("DESC")));

            return GetDataSource(criteria);
        }

        /// <summary>
        /// Column order matters because rows are filled by index below; adding or moving a column
        /// means changing the dr indexes to match.
        /// </summary>
        public DataView GetDataSource(Criteria criteria)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("Id", typeof(int)));
            dataTable.Columns.Add(new DataColumn("CompanyId", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Name", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Description", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("LastUpdate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("Company", typeof(CymeTor.EverUpdate.DAO.Company)));

            IList applications = FindByCriteria(criteria);

            DataRow dr;
            foreach (Application application in applications)
            {
                dr = dataTable.NewRow();
                dr[0] = application.PrimaryKey[0];
                dr[1] = application.CompanyId;
                dr[2] = application.Name;
                dr[3] = application.Description;
                // CreateDate and LastUpdate are read through Value, so a stored application with
                // either date unset throws here.
                dr[4] = application.CreateDate.Value;
                dr[5] = application.LastUpdate.Value;
                // The whole Company object goes into the row so a grid can bind to its members,
                // not just the id.
                dr[6] = application.Company;
                
                dataTable.Rows.Add(dr);
            }
            return new DataView(dataTable);
        }

        public int GetCount(Criteria criteria)
        {
            // This adds to the caller's criteria object, so passing the same Criteria twice adds
            // the condition twice.
            criteria.AddNotNull("id");
            return _GetCount(typeof(Application), criteria);
        }

        public void Delete(Application application)
        {
            this._Delete(application);
        }

        public void Update(Application application)
        {
            this._Update(application);
        }
    }

        #endregion
}
