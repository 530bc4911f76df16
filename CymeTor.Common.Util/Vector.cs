/*
 * Holds ints addressed by indexes from -n to n, stored in an array of length 2n+1 and shifted by
 * n.
 */
namespace CymeTor.Common.Util
{
	public class Vector
	{
			private int[] elements;

			public Vector( int numElements ) 
			{
					elements = new int[2 * numElements + 1];
			}

			private Vector( int[] elements )
			{
					this.elements = (int[]) elements.Clone();
			}

			private int[]  elementArray
			{
					get
					{ 
							return elements;
					}
			}

			public int this[int index] 
			{
					get
					{
							int i = getRealIndex( index );
							return elements[i];                             
					}
					set
					{
							int i = getRealIndex( index );
							elements[i] = value;
					}
			}

			/// <summary>
			/// Returns the backing size 2n+1, not n.
			/// </summary>
			public int length()
			{
				return elements.Length;
			}

			/// <summary>
			/// (2n+1-1)/2 is n, so with n = 3 the length is 7 and -3 maps to 0, 0 to 3, 3 to 6.
			/// </summary>
			private int getRealIndex( int index )
			{
					return index + (elements.Length - 1) / 2;
			}

			public Vector clone()
			{
					// The private constructor copies the array, so the clone and this vector
					// change independently.
					return new Vector( elements );
			}

			public void initialize(int knownValue ) 
			{
					
					for( int i = 0; i < elements.Length; i++ )
					{
							elements[i] = knownValue;
					}
			}
	}
}
