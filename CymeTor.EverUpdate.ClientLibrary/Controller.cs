/*
 * Builds a manifest processor and an update processor from a configuration, checks a license, and
 * runs update passes through an update handler. Each constructor first picks the config, then gets
 * both processors from their factories, then calls validateLicense, which fetches and caches a
 * license and maps its type to a LicenseLevel. ExecuteUpdate subscribes to processor events, hands
 * both processors to a new UpdateHandlerImpl, then disposes them. Dispose releases the cached
 * license and both processors.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.WebService;
using System.ComponentModel;
using System.Configuration;
using Xheo.Licensing;


namespace CymeTor.EverUpdate.Client
{
	/// <summary>
	/// LicenseManager.Validate reads this attribute to choose the provider that issues the license
	/// for Controller.
	/// </summary>
	[LicenseProvider(typeof(ExtendedLicenseProvider))]
	public class Controller : IDisposable
	{
		#region Members

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		protected internal enum LicenseLevel
		{
			invalid  = 0,
			trial = 1,
			basic = 2,
			pro = 3,
			enterprise = 4,
			designTime = 5
		}
		
		protected internal License _license = null;
		
		/// <summary>
		/// The license is fetched only while _license is null, so later calls reuse the cached one.
		/// A license whose class full name is not exactly ExtendedLicense is rejected, so a
		/// subclass fails too. Only the type strings BASIC, BETA and TRIAL are accepted: "BASIC"
		/// sets basic, while "BETA" and "TRIAL" both set trial. Any other string throws.
		/// </summary>
		protected internal void validateLicense()
		{
			if ( _license == null )
			{
				// Validate throws a LicenseException when the provider grants no license, so
				// acquiredLicense is set only on success.
				_license = LicenseManager.Validate( typeof(Controller), this );

				acquiredLicense = true;
			}
			
			if ( !_license.GetType().FullName.Equals("Xheo.Licensing.ExtendedLicense"))
			{
				log.Fatal("Invalid license type passed in");
				
				throw new Exception( "Invalid license type passed in" );
			}
						
			switch( ((ExtendedLicense)_license).Type)
			{
			case "BASIC":
				licenseLevel = LicenseLevel.basic;
				break;
			                
            case "BETA":
                licenseLevel = LicenseLevel.trial;
                break;                
			
			case "TRIAL":
				licenseLevel = LicenseLevel.trial;
				break;
				
			default:
				string errMsg = "Failed to find valid EverUpdate license. ";
                throw new Exception(errMsg);
			}
		}
		
		/// <summary>
		/// Clearing the field makes the next validateLicense call fetch a fresh license.
		/// </summary>
		protected internal void disposeLicense()
		{
			if ( _license != null )
			{
				_license.Dispose();
				_license = null;
			}
		}
		
		/// <summary>
		/// Does nothing when no license is cached.
		/// </summary>
		public void showRegistrationForm()
		{
			if ( _license != null )
			{
				((ExtendedLicense)_license).ShowRegistrationForm();
			}
		}

		private IManifestProcessor manifestProcessor = null;
        private IUpdateProcessor updateProcessor = null;

        private Config config = null;

		protected internal bool acquiredLicense = false;
		
		// By default
		protected internal LicenseLevel licenseLevel = LicenseLevel.invalid;

		#endregion
		
		#region Constructors

		/// <summary>
		/// Uses the shared Config.Instance. The processors exist before the license check, and a
		/// failed check throws out of the constructor.
		/// </summary>
		public Controller()
		{
			config = Config.Instance;

            manifestProcessor = ManifestProcessorFactory.GetManifestProcessor(config);
            updateProcessor = UpdateProcessorFactory.GetUpdateProcessor(config);

			validateLicense();
		}
        
        public Controller(Config config)
        {
            this.config = config;

            manifestProcessor = ManifestProcessorFactory.GetManifestProcessor(config);
            updateProcessor = UpdateProcessorFactory.GetUpdateProcessor(config);

            validateLicense();
        }
        
		#endregion

		#region Properties

		public Config Configuration
		{
			get
			{
				return config;
			}
			// Only the stored config changes here; the processors built in the constructor are not
			// rebuilt.
			set
			{
				config = value;
			}
		}
		
		#endregion

	    #region IDisposable implementation
		public void Dispose()
		{
			Dispose( true );
            
			GC.SuppressFinalize( this );		
		}
		
		/// <summary>
		/// With disposing false nothing is released, because every field is a managed object.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( _license != null )
				{
					_license.Dispose();
					_license = null;
				}
				manifestProcessor.Dispose();
				updateProcessor.Dispose();
			}
		}
		#endregion

		#region API to Templates

		public IManifestProcessor ManifestProcessor
		{
			get
			{
				return manifestProcessor;
			}
		}

        public IUpdateProcessor UpdateProcessor
        {
            get
            {
                return updateProcessor;
            }

        }
		#endregion

		public void ExecuteUpdate()
		{
            // Each handler is added once, however often the update runs.
            manifestProcessor.ManifestEvntHndlr -= new ManifestEventHandler(manifestProcessor_ManifestEvntHndlr);
            manifestProcessor.ManifestEvntHndlr += new ManifestEventHandler(manifestProcessor_ManifestEvntHndlr);
            updateProcessor.UpdateEvntHndlr -= new UpdateEventHandler(updateProcessor_UpdateEvntHndlr);
            updateProcessor.UpdateEvntHndlr += new UpdateEventHandler(updateProcessor_UpdateEvntHndlr);
            
            // A new handler is created on each run, so no handler state carries over between runs.
            IUpdateHandler uhndlr = new UpdateHandlerImpl();

            uhndlr.HandleProcessing(manifestProcessor, updateProcessor);

            // Disposing a processor closes its progress form; a later run shows a new one.
            manifestProcessor.Dispose();
            updateProcessor.Dispose();
		}

        /// <summary>
        /// Only DOWNLOADFAILED is acted on. The message box is modal and blocks the calling thread
        /// until OK is pressed.
        /// </summary>
        void manifestProcessor_ManifestEvntHndlr(object sender, ManifestEventArgs e)
        {
            if (e.Type == ManifestEventType.DOWNLOADFAILED)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Download failed");
                }
                MessageBox.Show("Download Failed", "Download Failed", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Update events are received but ignored.
        /// </summary>
        void updateProcessor_UpdateEvntHndlr(object sender, UpdateEventArgs e)
        {
        }


	}
}
