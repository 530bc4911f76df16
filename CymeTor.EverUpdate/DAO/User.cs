/*
 * Holds one stored user's login id, password, role string, name parts and contact details behind
 * virtual properties marked Mutator. The rehydration constructor fills the fields from stored
 * values and a primary key. The new-user constructor takes a company reference and stamps the
 * local creation time. CompanyId and Company are separate fields that no constructor or setter
 * keeps in step, so a new user keeps CompanyId 0 until it is set, and a loaded user keeps a null
 * Company. Role is a free string that nothing here checks against UserRole.
 */
using System;
using System.Xml.Serialization;
using CymeTor.EverUpdate.Facade;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;


namespace CymeTor.EverUpdate.DAO
{
	/// <summary>
	/// Persistent user; Role is stored as a string, which is expected to match a UserRole name.
	/// </summary>
	[Serializable]
	public class User : EditableObject, IUser
	{
		/// <summary>
		/// Member order gives SysAdmin=0, Admin=1 and User=2, so reordering the members changes
		/// those values.
		/// </summary>
		[XmlType(Namespace="http://updates.example/everupdate/")]
		public enum UserRole
		{
			SysAdmin,
			Admin,
			User
		}

      /// <summary>
      /// Numeric company key; only the rehydration constructor and the CompanyId setter assign it.
      /// </summary>
      private int companyId;
      private string userId;
      private string password;
      private string role;
      private string firstName;
      private string mInit;
      private string lastName;
      private string contactInfo;
      /// <summary>
      /// Both stamps are nullable; a new user gets createDate but leaves lastUpdate null.
      /// </summary>
      private NullableDateTime createDate;
      private NullableDateTime lastUpdate;
      private ICompany company;
	
		/// <summary>
		/// The body assigns no fields, so whatever is restored comes from the base constructor.
		/// </summary>
		protected User(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		
		#region Accessors
		
		/// <summary>
		/// Rehydration constructor; the password is stored as given and the Company reference stays
		/// null.
		/// </summary>
		public User(int primaryKey, int companyid, string userId, string password, string role, string firstName, string mInit, string lastName, string contactinfo, NullableDateTime createdate, NullableDateTime lastupdate) : base (primaryKey)
		{
         this.companyId = companyid;
         this.userId = userId;
        	this.password = password;
        	this.role = role;
        	this.firstName = firstName;
			this.mInit = mInit;
			this.lastName = lastName;
			this.contactInfo = contactinfo;
         this.createDate = createdate;
         this.lastUpdate = lastupdate;
		}

		/// <summary>
		/// Constructor for a new user.
		/// </summary>
		public User(ICompany company, string userId, string password, string role, string firstName, string mInit, string lastName)
		{
			this.company = company;
			this.userId = userId;
			this.password = password;
			this.role = role;
			this.firstName = firstName;
			this.mInit = mInit;
			this.lastName = lastName;
			// Local time, not UTC; contactInfo is not a parameter here and stays null until
			// ContactInfo is set.
			this.createDate = DateTime.Now;
		}

		[Mutator]
		public virtual int CompanyId
		{
			get
			{
				return companyId;
			}
			set
			{
				companyId = value;
			}
		}

		[Mutator]
		public virtual string UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}

		[Mutator]
		public virtual string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		[Mutator]
		public virtual string Role
		{
			get
			{
				return role;
			}
			// Accepts any string, including one that names no UserRole member.
			set
			{
				role = value;
			}
		}

		[Mutator]
		public virtual string FirstName
		{
			get
			{
				return firstName;
			}
			set
			{
				firstName = value;
			}
		}

		[Mutator]
		public virtual string MInit
		{
			get
			{
				return mInit;
			}
			set
			{
				mInit = value;
			}
		}

		[Mutator]
		public virtual string LastName
		{
			get
			{
				return lastName;
			}
			set
			{
				lastName = value;
			}
		}

		[Mutator]
		public virtual string ContactInfo
		{
			get
			{
				return contactInfo;
			}
			set
			{
				contactInfo = value;
			}
		}

		[Mutator]
		public virtual NullableDateTime CreateDate
		{
			get
			{
				return createDate;
			}
			set
			{
				createDate = value;
			}
		}
		
		[Mutator]
		public virtual NullableDateTime LastUpdate
		{
			get
			{
				return lastUpdate;
			}
			set
			{
				lastUpdate = value;
			}
		}

		[Mutator]
		public virtual ICompany Company
		{
			get
			{
				return company;
			}
			// Replacing the reference leaves CompanyId unchanged.
			set
			{
				this.company = value;
			}
		}
		#endregion
	}
}
