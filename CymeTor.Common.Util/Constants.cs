using System;

namespace CymeTor.Common.Util
{
	/// <summary> This class provides handy String and char constants.
	/// </summary>
	public class Constants
	{
		public const String LF ="\n";
		public const char LF_CHAR = '\n';

		public const String CR ="\r";
		public const char CR_CHAR = '\r';

		public const String CRLF =CR+LF;

		public const String SPACE =" ";
		public const char SPACE_CHAR = ' ';

		public const String TAB ="\t";
		public const char TAB_CHAR = '\t';
	}
}
