/*
 * Plain serializable copy of a company with public fields and non-nullable dates; it carries no
 * user list.
 */
using System;
using System.Xml.Serialization;

namespace CymeTor.EverUpdate.DAO.Lightweights
{
	[Serializable]
	public class Company 
	{
		public string Name;
		public string Email;
		public string ContactInfo;
		public DateTime CreateDate;
		public DateTime LastUpdate;
		
		public Company()
		{
		}
	}
}
