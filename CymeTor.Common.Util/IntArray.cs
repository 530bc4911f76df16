/*
 * Wraps an int array, kept by reference, for one-based reads.
 */
using System;

namespace CymeTor.Common.Util
{
	public class IntArray
	{
		private int[] values;

		public IntArray( Int32[] values )
		{
			this.values = values;
		}

		public int this[ int index ] 
		{
			// this[1] returns values[0].
			get { return values[ index - 1 ]; }
		}

		public int[] getValues()
		{
			return values;
		}

		public int length
		{
			get
			{
				return values.Length;
			}
		}
	}
}
