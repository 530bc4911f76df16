/*
 * Runs a whole update as one installer whose children are the item installers. Install, Uninstall,
 * Rollback and Commit each pass the same saved-state dictionary to every child in the order the
 * children were added. That shared dictionary is how the children share records such as
 * "InstalledFiles", "BackupDir" and "InstalledRegEntries". After all children have installed, the
 * locked-file undo log is written out.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration.Install;


using CymeTor.EverUpdate.Client.Internal.Installers;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Summary description for MasterInstaller.
	/// </summary>
    [RunInstaller(true)]
	class MasterInstaller : Installer
	{
		/////////////////////////////////////////////////////////////////////////
		// Constructors 
		/////////////////////////////////////////////////////////////////////////
        public UpdateEventHandler UpdateEventHndlr;
        public MasterInstaller(UpdateEventHandler UpdateEventHndlr)
        {
            this.UpdateEventHndlr = UpdateEventHndlr;
        }

		#region Installer Overrides
		public override void Install(IDictionary mySavedState)
		{
            StringDictionary parameters = Context.Parameters;

            if (Context.IsParameterTrue("LogtoConsole"))
                Context.LogMessage("Install update");

		    // The base Installer methods are never called; these loops take their place.
		    foreach(Installer item in Installers)
			{
				item.Install(mySavedState);
			}

            // Close is reached only when every child installed without throwing.
            LockedFileUndoLog.GetInstance().Close();
        }

		public override void Uninstall(IDictionary mySavedState)
		{
            if (Context.IsParameterTrue("LogtoConsole"))
			    Context.LogMessage("Uninstall update");

            foreach(Installer item  in Installers)
			{
				item.Uninstall(mySavedState);
			}
		}

		public override void Rollback(IDictionary mySavedState)
		{
			//for debugging
            if (Context.IsParameterTrue("LogtoConsole"))
                Context.LogMessage("Rollback update");

			foreach(Installer installer in Installers)
			{
				installer.Rollback(mySavedState);
			}
		}
		public override void Commit(IDictionary mySavedState)
		{
			//for debugging
            if (Context.IsParameterTrue("LogtoConsole"))
                Context.LogMessage("Commit update");

			foreach(Installer installer in Installers)
			{
				installer.Commit(mySavedState);
			}

		}

		#endregion
	}
}
