using System;
using System.IO;
using System.Collections;

namespace CymeTor.Common.Util
{
	/// <summary> This class provides helper functions for this CodeSnitch project.
	/// </summary>
	public class Helpers
	{
		/// <summary> This method will convert a file into an array of String objects where each
		/// element in the array is going to be a line from the text file.
		/// 
		/// </summary>
		public static String[] convertTextFileToLines( String file )
		{
			FileInfo fi = new FileInfo( file );
			StreamReader input = fi.OpenText();
			String line;

			ArrayList returnValue = new ArrayList();

			while ( (line = input.ReadLine()) != null)
			{
				returnValue.Add( line );
			}
			input.Close();
			
			String[] fileAsArray = new String[ returnValue.Count ];
			returnValue.CopyTo( fileAsArray );

			return fileAsArray;
		}


		/// <summary> This method will convert a String object into an array of String objects where 
		/// the input String has been tokenized based on the separator provided.</summary>
		public static String[] convertStringToStringArray( String str, char separator, bool stripWhitespace, bool preserveSeparator )
		{
			
			if ( stripWhitespace )
			{
				str = str.Trim();
			}

			String[] returnValue = str.Split ( separator );

			if ( preserveSeparator )
			{
				//note that this stuff does not preserve the separator at the front of the String
				for ( int i = 1; i < returnValue.Length; i++ )
				{
					returnValue[i] = separator.ToString() + returnValue[i];
				}
			}
		
			return returnValue;
		}	






		/*
		 *
		 * CONVERSION FUNCTIONS
		 * 
		 **/

		public static Object[] convertIntArrayToObjectArray( int[] values )
		{
			Object[] valuesObj = new Object[values.Length];
			values.CopyTo( valuesObj, 0 );

			return valuesObj;
		}

		public static int[] convertObjectArrayToIntArray( Object[] values )
		{
			int[] intValues = new int[values.Length];
			for( int i = 0; i < intValues.Length; i++ )
			{
				Object o = values[i];
				intValues[i] = o.GetHashCode();
			}

			return intValues;
		}

		public static int[] convertStringCharsToIntArray( String stringValue)
		{
			int[] intArray = new int[stringValue.Length];

			for (int i =0; i< stringValue.Length; i++ )
			{
				intArray[i] = stringValue[i];
			}
			return intArray;
		}

		public static String[] convertStringCharsToStringArray( String stringValue )
		{
			char[] charArray = stringValue.ToCharArray();
			String[] stringArray = new String[charArray.Length];

			for( int i = 0; i < charArray.Length; i++ )
			{
				stringArray[i] = charArray[i].ToString();
			}
			return stringArray;	
		}

		public static int[] convertStringToIntArray( String stringValue, char delimiter, bool stripWhitespace )
		{
			String[] stringArray = convertStringToStringArray( stringValue, delimiter, stripWhitespace, false );

			int[] intArray = new int[stringArray.Length];

			for( int i = 0; i < stringArray.Length; i++ )
			{
				String s = stringArray[i];
				intArray[i] = int.Parse(s);	
			} 
			return intArray;
		}


		public static int[] convertStringArrayToIntArray( String[] stringArray )
		{
			int[] returnedIntArray = new int[stringArray.Length];

			for( int i = 0; i < stringArray.Length; i++ )
			{
				String s = stringArray[i];
				returnedIntArray[i] = int.Parse(s);			
			}

			return returnedIntArray;
		}


		/*
		 * 
		 * Array Segmentation metods
		 * 
		 **/

		/// <summary> This segments an Object array into a new Object array of <code>length</code>.</summary>
		/// <seealso cref="convertIntArrayToObjectArray">
		/// </seealso>
		public static Object[] segmentArray( Object[] objects, int begin, int length, int offset )
		{
			Object[] returnValue = new Object [ length ];

			for( int i=0; i < length; i++ )
			{
				returnValue[i] = objects[ begin + i - offset ];
			}
			return returnValue;
		}
		public static IntArray segmentIntArray( IntArray intArray, int begin, int end )
		{
			Object[] values = convertIntArrayToObjectArray( intArray.getValues() );
			Object[] returnValues = segmentArray ( values, begin, end - begin+1, 1);
			
			return new IntArray ( convertObjectArrayToIntArray( returnValues ) );
		}



		public static Int32[] pairDownIntArrayToMap( Int32[] sourceArray, ref Hashtable map, int[] valuesToStrip )
		{
			ArrayList returnValues = new ArrayList();

			Int32 offset = 0;
			Int32 lastCount = 0;

			for( Int32 i = 0; i < sourceArray.Length; i++ )
			{
				Boolean skip = false;
				for( Int32 j = 0; j < valuesToStrip.Length; j++ )
				{
					if ( sourceArray[i] == valuesToStrip[j] )
					{
						skip = true;
						offset++;
						break;
					}
				}
				if ( !skip )
				{
					returnValues.Add( sourceArray[i] );
					map.Add( lastCount++, offset );
				}
			}
			return Helpers.convertObjectArrayToIntArray( returnValues.ToArray() );
		}

        public static int calculateCharacterCount(int startElement, int elementCount, String[] stringArray)
        {
            int returnValue = 0;
            for (int i = 0; i < elementCount; i++)
            {
                returnValue += stringArray[startElement + i].Length;
            }
            return returnValue;
        }

        public static int calculateStartPosition(int elementNumber, String[] stringArray)
        {
            int returnValue = 0;
            for (int i = 0; i < elementNumber; i++)
            {
                returnValue += stringArray[i].Length;
            }
            return returnValue;
        }

        /*
         * Math Functions
         */

        public static Boolean isOdd(int val)
        {
            return (((val % 2) == 0) ? false : true);  
        }

        public static Boolean isEven(int val)
        {
            return ((val % 2) == 0) ? true : false;
        }
	}
}
