using System;
using CymeTor.Common.Util;

namespace CymeTor.Common.Exception
{
	/// <summary> This class exists as a base class for exceptions that should be logged 
	/// at time of object instantiation (construction).  Any class derived from "LoggedSystemException" will 
	/// already be configured to log the exception message when constructed.
	/// 
	/// LET'S SAY YOU HAVE AN EXCEPTION CLASS, "SOMETHING."
	/// 
	///	Make a class "SomethingException" that extends LoggedSystemException, and do the following
	/// 
	///		1) make sure you have a two-arg constructor to match this base class.  One of the args (the first most likely) should be the exception message.
	///		2) within the 2-arg supplied constructor, make a call to base( message, source )
	///		   or within the 1-arg supplied constructor, make a call to base( message )
	///		3) make sure that the second argument to the constructor is inside your class definition, for example:
	///		
	///			public class SomethingException : LoggedSystemException
	///			{
	///				[constructor-defs]
	///					[constructor1] 
	///
	///			<b>		.    public SomethingException( String message, Exception source ) : base( message, source )</b>
	///		
	///					[constructor2]
	///					[constructor-n]
	///			}
	///		
	///	OR
	///
	///			public class SomethingException : LoggedSystemException
	///			{
	///				[constructor-defs]
	///					[constructor1] 
	///
	///			<b>		.    public SomethingException( String message ) : base( message )</b>
	///		
	///					[constructor2]
	///					[constructor-n]
	///			}
	/// 
	/// </summary>
	public class LoggedSystemException : SystemException
	{
		public LoggedSystemException( String message ) : base( message ) 
		{
			ExceptionHandler.logException( this, true );
		}

		public LoggedSystemException( String message, System.Exception source) : base( message, source ) 
		{
			ExceptionHandler.logException( this, true );
		}
	}

}
