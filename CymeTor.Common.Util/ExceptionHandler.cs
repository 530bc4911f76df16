using System;
using System.Text;

namespace CymeTor.Common.Util
{
	/// <summary> This will handle exceptions and write the exception detail
	/// (message, stack trace and inner exceptions) to the log file.</summary>
	public class ExceptionHandler
	{
		public static void  logException( System.Exception ex, bool logMsgToFile )
		{
			Logger.getInstance().logMessage(getExceptionDetail(ex), logMsgToFile);
		}

		public static String getExceptionDetail( System.Exception ex )
		{
			StringBuilder returnVal = new StringBuilder();
			System.Exception inside = ex.InnerException;

			returnVal.Append( ex.Message + "\r\n" );
			returnVal.Append( ex.StackTrace + "\r\n" );

			while( inside != null )
			{
				returnVal.Append( "Inner exception -----------------\r\n" );
				returnVal.Append ( inside.Message + "\r\n" );
				returnVal.Append ( inside.StackTrace + "\r\n" );				

				inside = inside.InnerException;
			}
		
			return returnVal.ToString();
		}
	}
}
