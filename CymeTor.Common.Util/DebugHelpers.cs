using System;
using System.Text;

namespace CymeTor.Common.Util
{
	/// <summary> <p>This class provides debugging helper functions.</p>
	/// 
	/// </summary>
	class DebugHelpers
	{
		/// <summary> This method prints out an array (A) and another array (B) side-by-side.
		/// 
		/// This method also pads A and B with "n/a" if the sizes for A and B differ.
		///
		/// This will print out horizontally.
		/// 
		/// </summary>
		public static void debugAB( int[] A, int[] B )
		{
			int maxLength = A.Length;
			int pad = 75;
			int pad2 = 0;

			// correct maxLength
			if ( B.Length > A.Length )
			{
				maxLength = B.Length;
			}

			StringBuilder sb = new StringBuilder();
			int i;

			sb.Append("A:" + A.Length + genSpaces(pad-1) + "B:" + B.Length + "\r\n");
			for( i = 0; i < maxLength; i++ )
			{
				sb.Append( "(" + i + ")" );

				if ( A.Length > 0 && i < A.Length )
				{
					sb.Append( A[i] + "," );
					pad2 = A[i].ToString().Length;
				}
				else
				{
					sb.Append( "n/a," );
					pad2 = 3;
				}

				sb.Append( genSpaces( pad - pad2 -1) );

				if ( B.Length > 0 && i < B.Length )
				{
					sb.Append( B[i] );
				}
				else
				{
					sb.Append( "n/a," );
				}
				sb.Append( '\r' );
				sb.Append( '\n' );
			}
			Console.WriteLine( sb.ToString() );
		}

		/// <summary> This method prints out each char in a String array.
		/// </summary>
		public static void debugStringArrayToASCIIChars(String[] stringArray )
		{
			StringBuilder sb = new StringBuilder();

			for( int i = 0; i < stringArray.Length; i++ )
			{
				String s = stringArray[i];

				sb.Append( "\r\n--------------------" );
				sb.Append( "\r\n"+ i + ": " );

				int[] sbytes = new int [ s.Length ];

				for ( int sbccount = 0; sbccount < sbytes.Length; sbccount++ )
				{
					sbytes[ sbccount ] = s[ sbccount ];
					sb.Append( sbytes[ sbccount ] + "=" + s[ sbccount ] + "][ " );
				} 
			}
			Console.WriteLine( sb.ToString() );
		}

		public static String genSpaces( int num )
		{
			StringBuilder sb = new StringBuilder();
			for( int i = 0; i < num; i++ )
			{
				sb.Append( " " );
			}

			return sb.ToString();
		}
	}
}
