using System;

namespace CymeTor.Common.Util
{
	/// <summary> Converts hex text, such as "0AFF10", into bytes.
	/// </summary>
	public class HexConverter
	{
		/// <summary> The bytes of the hex digits in the string; characters that are not hex digits are
		/// skipped and counted in discarded, and an odd last digit is dropped.</summary>
		public static byte[] GetBytes( String hexString, out int discarded )
		{
			discarded = 0;
			String digits = "";
			foreach ( char c in hexString )
			{
				if ( Uri.IsHexDigit( c ) )
					digits += c;
				else
					discarded++;
			}

			byte[] bytes = new byte[ digits.Length / 2 ];
			for ( int i = 0; i < bytes.Length; i++ )
			{
				bytes[i] = Convert.ToByte( digits.Substring( i * 2, 2 ), 16 );
			}
			return bytes;
		}
	}
}
