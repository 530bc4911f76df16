using System;

namespace CymeTor.Common.Util
{
	/// <summary> Thrown when the utilities fail, for example when the log itself cannot be written.
	/// It does not log through Logger, since writing the log is what failed.
	/// </summary>
	public class UtilException : System.Exception
	{
		public UtilException( String message, System.Exception source ) : base( message, source )
		{
		}
	}
}
