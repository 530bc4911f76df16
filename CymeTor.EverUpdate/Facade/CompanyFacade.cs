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
    /// This facade class can be used for the Company class.  You don't have to use it,
    ///  but it might be useful to have it here to improve your efficiency.
    /// Change this per the company's coding standard.
    /// </summary>
    [TransactionAttribute(TransactionOption.RequiresNew)]
    public class CompanyFacade : AbstractFacade
    {
        public CompanyFacade() : base()
        {
        }

        #region Create, Retreive, Update, Delete methods.
        /// <summary>
        /// Builds a new Company
        /// </summary>
        /// <returns>A new company object</returns>
        /// <remarks>
        /// This is simply the business object rather than the actual interface object.  This is
        /// used for setup of something that is supposed to be new. You know that in the database
        /// there is no such identity.
        /// </remarks>
        public ICompany NewCompany(string name, string email, string contactinfo)
        {

            // LastUpdate is set at construction; the company is not saved until it is persisted
            // elsewhere.
            ICompany iCompany = new Company(name,email,contactinfo);
            iCompany.LastUpdate = DateTime.Now;
            return iCompany; 
        }
        /// <summary>
        /// Finds a specific company by name.  
        /// </summary>
        /// <param name="name">the name of the company.</param>
        /// <returns>The company identified by the name passed in.</returns>
        public ICompany FindByName(string name)
        {
            // _FindObject returns a single company, so when names repeat only one match comes
            // back.
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("name", name);
            return (ICompany)this._FindObject(typeof(Company), criteria);
        }

        /// <summary>
        /// Finds a specific company by email
        /// </summary>
        public ICompany FindByEmail(string email)
        {
            // Same single-result rule applies: duplicate emails yield one company.
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("email", email);
            return (ICompany)this._FindObject(typeof(Company), criteria);
        }

        /// <summary>
        /// Finds a specific Company by primary key.  
        /// </summary>
        /// <param name="primaryKey">the specific company id of the record you want to find.</param>
        /// <returns>The record identified by the primary key passed in.</returns>
        public ICompany FindByPK(int primaryKey)
        {
            return (ICompany)this._FindByPK(typeof(Company), primaryKey);
        }
        /// <summary>
        /// Finds a list of companys based on the criteria given.
        /// </summary>
        /// <param name="criteria">The criteria you wish to filter by. </param>
        /// <returns>the list of companys that match the criteria given.</returns>
        public IList FindByCriteria(Criteria criteria)
        {
            return _FindByCriteria(typeof(Company), criteria);
        }

        /// <summary>
        /// Finds all company
        /// </summary>
        /// <returns>All records in the Company table.</returns>
        public IList FindAll()
        {
            Criteria criteria = new Criteria();
            // The not-null condition on id matches every stored company, acting as an empty
            // filter.
            criteria.AddNotNull("id");
            return this._FindAll(typeof(Company), criteria);
        }

        public IList FindDistinctByCriteria(Criteria criteria)
        {
            return _FindDistinctByCriteria(typeof(Company), criteria, true);
        }

        public int GetCount(Criteria criteria)
        {
            // Adds the id condition to the caller's criteria, so reusing that criteria adds it
            // again.
            criteria.AddNotNull("id");
            return _GetCount(typeof(Company), criteria);
        }

        /// <summary>
        /// Any order value other than "DESC", ignoring case, sorts ascending. sortCol must name a
        /// mapped field and order must not be null.
        /// </summary>
        public DataView GetDataSource(string sortCol, string order)
        {
            Criteria criteria = new Criteria();
            criteria.AddOrderBy(sortCol, (!order.ToUpper().Equals("DESC")));

            return GetDataSource(criteria);
        }

        /// <summary>
        /// Rows are filled by column index, so the column list and the dr indexes below must stay
        /// in step.
        /// </summary>
        public DataView GetDataSource(Criteria criteria)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("Id", typeof(int)));
            dataTable.Columns.Add(new DataColumn("Name", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Email", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ContactInfo", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));
            dataTable.Columns.Add(new DataColumn("LastUpdate", typeof(DateTime)));

            IList companies = FindByCriteria(criteria);

            DataRow dr;
            foreach (Company company in companies)
            {
                dr = dataTable.NewRow();
                dr[0] = company.PrimaryKey[0];
                dr[1] = company.Name;
                dr[2] = company.Email;
                dr[3] = company.ContactInfo;
                // Both dates are read through Value, so a company with either date unset throws
                // while the table is built.
                dr[4] = company.CreateDate.Value;
                dr[5] = company.LastUpdate.Value;
                dataTable.Rows.Add(dr);
            }
            return new DataView(dataTable);
        }

        public void Delete(Company company)
        {
            this._Delete(company);
        }

        public void Update(Company company)
        {
            this._Update(company);
        }

        #endregion
    }
}
