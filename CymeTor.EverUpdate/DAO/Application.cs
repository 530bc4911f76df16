/*
 * Represents one application record as an EditableObject that implements IApplication. It is built
 * either from stored values with a primary key or as a new entry for a company with a name. Each
 * property carries the Mutator attribute and only reads or writes its backing field.
 */
using System;
using System.ComponentModel;
using CymeTor.EverUpdate.Facade;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.NullableTypes;
using Ojb.Net.Facade.Po;

namespace CymeTor.EverUpdate.DAO
{
	[Serializable]
	public class Application : EditableObject, IApplication
	{
		private int companyid;
		private string name;
		private string description;
		private NullableDateTime createdate;
		private NullableDateTime lastupdate;
		/// <summary>
		/// Object reference to the owning company, kept apart from companyid; changing one never
		/// updates the other.
		/// </summary>
		private ICompany company;
		
		protected Application(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
		
		public Application(int primaryKey, int companyid, string name, string description, NullableDateTime createdate, NullableDateTime lastupdate) : base (primaryKey)
		{
			this.companyid = companyid;
			this.name = name;
			this.description = description;
			this.createdate = createdate;
			this.lastupdate = lastupdate;
		}

		/// <summary>
		/// New-entry constructor: no key goes to the base, and companyid stays 0 until it is set.
		/// createdate takes the local time, while lastupdate keeps its default.
		/// </summary>
		public Application(ICompany company, string name)
		{
			this.company = company;
			this.name = name;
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
		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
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

	}
}
