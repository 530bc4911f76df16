/*
 * Wraps the DictionaryBase hashtable with string-typed Add, indexer, Contains, Remove, Keys and
 * Values; InitializeNewConfig fills one with defaults, and its entries come back in hashtable
 * order, not insertion order.
 */
namespace ConfigManager 
{
	/// <summary>
	/// strongly typed IDictionary (both key and value is string)
	/// </summary>
	public class SimpleDictionary: System.Collections.DictionaryBase 
	{
		// Implement the indexer.
		public string this[ string key ]  
		{
			get  
			{
				// A missing key yields null rather than an exception.
				return ( ( string ) Dictionary[ key] );
			}
			set  
			{
				Dictionary[ key] = value;
			}
		}

		public System.Collections.ICollection Keys 
		{
			get 
			{
				return ( Dictionary.Keys );
			}
		}
      
		public System.Collections.ICollection Values  
		{
			get 
			{
				return ( Dictionary.Values );
			}
		}
      
		public void Add( string key, string  value ) 
		{
			// Throws on a key already present, unlike the indexer setter, which overwrites it.
			Dictionary.Add( key, value );
		}

		public bool Contains( string key ) 
		{
			return ( Dictionary.Contains( key ) );
		}

		public void Remove( string key ) 
		{
			Dictionary.Remove( key );
		}
	}
}
