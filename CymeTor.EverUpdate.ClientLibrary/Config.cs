/*
 * Holds the update client's settings as a string-keyed dictionary singleton and checks a license
 * when that singleton is built. The private constructor runs validateLicense, so an exception
 * there surfaces when Instance is first touched rather than on a later call. The indexer, Keys,
 * Values, Add, Contains and Remove all pass through to DictionaryBase's inner Dictionary, and the
 * four On* hooks reject any key whose runtime type is not exactly String.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using Xheo.Licensing;

namespace CymeTor.EverUpdate.Client {
	[Serializable]
	[LicenseProvider(typeof(Xheo.Licensing.ExtendedLicenseProvider))]
	public class Config : DictionaryBase {
		[NonSerialized] protected internal License _license=null;
		[NonSerialized] protected internal Boolean acquiredLicense=false;
		[NonSerialized] protected internal LicenseLevel licenseLevel=LicenseLevel.invalid;
		/// <summary>
		/// In the shown code only basic and trial are ever assigned; invalid stays the value when
		/// validateLicense throws.
		/// </summary>
		protected internal enum LicenseLevel { invalid, trial, basic, pro, enterprise, designTime }
		public static readonly Config Instance = new Config();
		/// <summary>
		/// Instance is the only Config built through this constructor, so the license check runs
		/// once per process.
		/// </summary>
		private Config() : base() {
			validateLicense();
		}
		
		/// <summary>
		/// Fetches a license for the Controller type on the first call only, then requires an
		/// ExtendedLicense whose Type is "BASIC" (basic level) or "BETA" or "TRIAL" (trial level).
		/// Any other Type string, or any other license class, throws.
		/// </summary>
		protected internal void validateLicense() {
			if (_license==null) {
				_license  = LicenseManager.Validate(typeof(Controller), this);
				acquiredLicense=true;
			}
			if (!(_license.GetType().FullName.Equals("Xheo.Licensing.ExtendedLicense"))) {
				throw new Exception("Invalid license type passed in");
			}
			ExtendedLicense exlicense=(ExtendedLicense)_license;
			switch (exlicense.Type) {
				case "BASIC":	licenseLevel=LicenseLevel.basic;	return;
				case "BETA": 	licenseLevel=LicenseLevel.trial;    return;
				case "TRIAL":   licenseLevel=LicenseLevel.trial;	return;
				default:		break;
			}
			String exceptionStr="Failed to find valid EverUpdate license. ";
			throw new Exception(exceptionStr);
		}
		public void showRegistrationForm() {
			// Does nothing if no license was ever acquired.
			if (_license != null) {
				ExtendedLicense exLicense = ((ExtendedLicense)_license);
				exLicense.ShowRegistrationForm();
			}
		}

		public Object this[string key] {
			get{ 
				// The inner store is a Hashtable, so a missing key yields null instead of
				// throwing; callers such as GetBackupDir depend on that null.
				return( Dictionary[key] ); 
			}
			set{ 
				Dictionary[key] = value;
			}
		}
		public ICollection Keys {
			get {
				return (Dictionary.Keys );
			}
		}
		public ICollection Values {
			get {
				return( Dictionary.Values );
			}
		}
		public void Add( string key, Object value ) {
			Dictionary.Add( key, value );
		}
		public bool Contains( string key ) {
			return( Dictionary.Contains( key ) );
		}
		public void Remove( string key ) {
			Dictionary.Remove( key );
		}
		/// <summary>
		/// The same exact-type test runs in all four hooks, so an object key that is merely
		/// convertible to a string is still refused.
		/// </summary>
		protected override void OnInsert( Object key, Object value ) {
			if ( key.GetType() != System.Type.GetType("System.String") )
				throw new ArgumentException( "key must be of type String.", "key" );
		}
		protected override void OnRemove( Object key, Object value ) {
			if ( key.GetType() != System.Type.GetType("System.String") )
				throw new ArgumentException( "key must be of type String.", "key" );
		}
		protected override void OnSet( Object key, Object oldValue, Object newValue ) {
			if ( key.GetType() != System.Type.GetType("System.String") )
				throw new ArgumentException( "key must be of type String.", "key" );
		}
		protected override void OnValidate( Object key, Object value ) {
			if ( key.GetType() != System.Type.GetType("System.String") )
				throw new ArgumentException( "key must be of type String.", "key" );
		}
	}
}
