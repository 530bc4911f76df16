/*
 * Represents one company record as an EditableObject that implements ICompany, holding a name,
 * email, contact text, dates and a list of users. It is built from stored values with a key or as
 * a new entry stamped with the local time. Its properties carry the Mutator attribute and pass
 * straight to their fields.
 */
using System;
using System.Collections;
using CymeTor.EverUpdate.Facade;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;


namespace CymeTor.EverUpdate.DAO
{
	[Serializable]
	public class Company : EditableObject, ICompany
	{
		private string name;
		private string email;
		private string contactinfo;
		private NullableDateTime createdate;
		private NullableDateTime lastupdate;
		/// <summary>
		/// No constructor creates this list, so Users must be assigned before AddUser or RemoveUser
		/// is called.
		/// </summary>
		private IList users;

		protected Company(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		
		/// <summary>
		/// Rebuilds a stored record; the users list is not loaded here.
		/// </summary>
		public Company(int primaryKey, string name, string email, string contactinfo, NullableDateTime createdate, NullableDateTime lastupdate) : base (primaryKey)
		{
			this.name = name;
			this.email = email;
			this.contactinfo = contactinfo;
			this.createdate = createdate;
			this.lastupdate = lastupdate;
		}

		/// <summary>
		/// New-entry constructor: no key goes to the base, and lastupdate and users are left unset.
		/// </summary>
		public Company(string name, string email, string contactinfo)
		{
			this.name = name;
			this.email = email;
			this.contactinfo = contactinfo;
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
		public virtual string Email
		{
			get
			{
				return email;
			}
			set
			{
				email = value;
			}
		}

		[Mutator]
		public virtual string ContactInfo
		{
			get
			{
				return contactinfo;
			}
			set
			{
				contactinfo = value;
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
		public virtual IList Users
		{
			get
			{
				return users;
			}
			set
			{
				users = value;
			}
		}
		
		[Mutator]
		public void AddUser(IUser user)
		{
			this.users.Add(user);
		}

		[Mutator]
		public void RemoveUser(IUser user)
		{
			this.users.Remove(user);
		}

	}
}
