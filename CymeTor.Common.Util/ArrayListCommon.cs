using System.Text;
using System;
using System.Collections;

namespace CymeTor.Common.Util
{
	/// <summary> This class is the base class for all sub-typed ArrayList classes.
	/// </summary>
	public abstract class ArrayListCommon : ArrayList
	{
		/// <summary> This method gets override from the super's toString method.  Each element of the array is stored
		/// in a carriage return separated String in the order it was inserted into the list.
		/// </summary>
		public override String ToString()
		{
			StringBuilder returnedStuff = new StringBuilder();
			foreach (Object eachObject in this)
			{
				if ( returnedStuff.Length > 0 )
				{
					returnedStuff.Append( "\r\n" );
				}

				returnedStuff.Append(eachObject);
			}
			
			return returnedStuff.ToString();
		}

		/// <summary> This method returns the first Object in the ArrayList.</summary>
		public Object first
		{
			get
			{
				if ( Count == 0 )
				{
					return null;
				} 
				else
				{
					return this[0];
				}
			}
		}

		/// <summary> This method returns the last Object in the ArrayList.</summary>
		public Object last
		{
			get
			{
				if ( Count == 0 )
				{
					return null;
				} 
				else
				{
					return this[Count-1];
				}
			}
		}
	}
}
