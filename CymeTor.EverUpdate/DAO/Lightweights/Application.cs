/*
 * Plain serializable copy of an application, with public fields, non-nullable dates and a
 * lightweight Company in place of ICompany.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CymeTor.EverUpdate.DAO.Lightweights
{
	[Serializable]
	public class Application 
	{
		public int CompanyId;
		public string Name;
		public string Description;
		public Company Company;
		public DateTime CreateDate;
		public DateTime LastUpdate;
		
		public Application()
		{
		}
	}
}
