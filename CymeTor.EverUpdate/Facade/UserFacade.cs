/*
 * Creates, finds, counts and saves users through the persistence base class and lists them as a
 * DataView. NewUser resolves the company first and refuses to build a user without one, and the
 * new user stays in memory until Update. The data source filters by company when given a positive
 * id, orders by the chosen column, and copies each user into a fixed column layout that leaves out
 * the password.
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
	using System.Data;

	[TransactionAttribute(TransactionOption.Required)]
	public class UserFacade : AbstractFacade
	{		

		public UserFacade()
		{

		}

		#region OTHER
		/// <summary>
		/// Throws a plain Exception when the company lookup returns null; for id 7 the message
		/// reads "Company with id, 7 not found". Otherwise LastUpdate is set to local time.
		/// </summary>
		public CymeTor.EverUpdate.DAO.IUser NewUser(int compId, string userId, string password, string role, string firstName, string minit, string lastName)
		{
			CompanyFacade mgr = new CompanyFacade();
			ICompany comp = mgr.FindByPK(compId);
			if(comp != null)
			{
				IUser user = new CymeTor.EverUpdate.DAO.User(comp, userId, password, role, firstName, minit, lastName);
				user.LastUpdate = DateTime.Now;
				return user;
			}
			else
				throw new Exception("Company with id, " + compId + " not found");
		}

		#endregion OTHER
		
		#region FINDERS
		/// <summary>
		/// Uses _FindObject, so it returns one user object for the userId match rather than a list.
		/// </summary>
		public CymeTor.EverUpdate.DAO.IUser FindByUserId(string userId)
		{
			Criteria criteria = new Criteria();
			criteria.AddEqualTo("userId", userId);
			return (CymeTor.EverUpdate.DAO.IUser)this._FindObject(typeof(User), criteria);
		}

		public CymeTor.EverUpdate.DAO.IUser FindByPK(int primaryKey)
		{
			return (CymeTor.EverUpdate.DAO.IUser)_FindByPK(typeof(User), primaryKey);
		}

		public IList FindByCriteria(Criteria criteria)
		{
			return this._FindByCriteria(typeof(User), criteria);
		}
		public IList FindAll()
		{
			Criteria criteria = new Criteria();
			criteria.AddNotNull("id");

			return this._FindAll(typeof(User), criteria);
		}

		public IList FindDistinctByCriteria(Criteria criteria)
		{
			return this._FindDistinctByCriteria(typeof(User), criteria, true);
		}
		
		/// <summary>
		/// The not-null id condition is added to the caller's Criteria object itself.
		/// </summary>
		public int GetCount(Criteria criteria)
		{
			criteria.AddNotNull("id");

			return this._GetCount(typeof(User), criteria);
		}
		#endregion FINDERS
		
		#region CRUD
		
		public void Delete(User user)
		{
			this._Delete(user);
		}		
		
		
		public void Update(User user)
		{
			this._Update(user);
		}

		#endregion CRUD

		public DataView GetDataSource(int companyId, string sortCol, string order)
		{
			Criteria criteria = new Criteria();

			// A company id of 0 or less adds no filter, so users from every company are listed.
			if(companyId > 0)
			{
				criteria.AddEqualTo("companyid", companyId);
			}

			// Passes true to AddOrderBy unless order equals "DESC" in any letter case.
			criteria.AddOrderBy(sortCol, !order.ToUpper().Equals("DESC"));
			
			return this.GetDataSource(criteria);
		}

		public System.Data.DataView GetDataSource(Criteria criteria) 
		{
			DataTable dt  = new DataTable();

			dt.Columns.Add(new DataColumn("Id", typeof(int)));
			dt.Columns.Add(new DataColumn("CompanyId", typeof(int)));
			dt.Columns.Add(new DataColumn("UserId", typeof(string)));
			dt.Columns.Add(new DataColumn("Role", typeof(string)));
			dt.Columns.Add(new DataColumn("FirstName", typeof(string)));
			dt.Columns.Add(new DataColumn("MInit", typeof(string)));
			dt.Columns.Add(new DataColumn("LastName", typeof(string)));
			dt.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("LastUpdate", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("Company", typeof(CymeTor.EverUpdate.DAO.Company)));

			
			IList items = this.FindByCriteria(criteria);

			foreach(User item in items)
			{				
				DataRow row = dt.NewRow();
				row[0] = item.PrimaryKey[0];
				row[1] = item.CompanyId;
				row[2] = item.UserId;
				row[3] = item.Role;
				row[4] = item.FirstName;
				row[5] = item.MInit;
				row[6] = item.LastName;
				row[7] = item.CreateDate.Value;
				row[8] = item.LastUpdate.Value;
				row[9] = item.Company;
				
				dt.Rows.Add(row);
			}

			return new DataView(dt);
		}
		
	}
}
