/*
 * Applies downloaded manifests as System.Configuration.Install transactions. After an optional
 * confirm dialog, it sorts the manifests and, for each one, builds a MasterInstaller holding one
 * child installer per item, all sharing one InstallContext, then runs Install and Commit, rolling
 * back that manifest on any exception. Progress goes out through UpdateEvntHndlr, and the same
 * handler is handed to the installers. Afterwards it clears UpdatePending, deletes the staging
 * folder unless a reboot is needed, saves the config and may shut Windows down.
 */
using System;
using System.IO;
using System.Collections;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using CymeTor.EverUpdate.Client.ReferenceUI;
using CymeTor.EverUpdate.Client.Internal.Installers;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.UI;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client {
    public class UpdateProcessorImpl : IUpdateProcessor, IDisposable {
	static readonly ILog log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

	Config myConfig;
	/// <summary>
	/// Reused for each event raised; it holds only the most recent arguments.
	/// </summary>
	UpdateEventArgs uArg;
	AbstractApplyProgressForm progressForm;

	//event handler for viewer events
	public event UpdateEventHandler UpdateEvntHndlr;

	public UpdateProcessorImpl(Config config) {
	    myConfig = config;
	}

	//implement IDisposable
	public void Dispose() {
	    Dispose (true);
	    GC.SuppressFinalize (this);
	}

	// the form belongs to the UI thread: the finalizer leaves it alone
	protected virtual void Dispose (bool disposing) {
	    if (disposing && progressForm != null) {
		progressForm.Close ();
		progressForm = null;
	    }
	}

	~UpdateProcessorImpl() {
	    Dispose (false);
	}

	// apply the downloaded updates
	public ResultCodes.Code DoUpdate (Manifest[] manifestList) {

	    if (log.IsDebugEnabled) {
		log.Debug ("Begin DoUpdate");
	    }

	    // restart flag
	    bool reboot = false;
	    bool failed = false;
	    ResultCodes.Code dialogResult = ResultCodes.Code.DialogOK;

	    // prompt for update?
	    if ((myConfig ["PromptBeforeApply"] != null) && (Convert.ToBoolean (myConfig ["PromptBeforeApply"]))) {
		if (log.IsDebugEnabled) {
		    log.Debug ("show ApplyConfirmDialog");
		}

		ApplyPrompt applyConfirmDialog = new ApplyPrompt ();
		dialogResult = applyConfirmDialog.ShowApplyConfirmDialog (manifestList);

		if (log.IsDebugEnabled) {
		    log.Debug ("result:" + dialogResult.ToString ());
		}
	    }

	    if (dialogResult == ResultCodes.Code.DialogOK) {
		if (log.IsDebugEnabled) {
		    log.Debug ("apply manifests");
		}

		// process / install the items
		if ((myConfig ["ShowApplyProgressForm"] != null) && (Convert.ToBoolean (myConfig ["ShowApplyProgressForm"]) == true)) {
		    if (log.IsDebugEnabled) {
			log.Debug ("ShowApplyProgressForm");
		    }
		    progressForm = ApplyProgressFormFactory.GetApplyProgressForm (myConfig);
		    progressForm.ShowApplyProgressForm (this, manifestList);
		}

		//raise event
		uArg = new UpdateEventArgs (UpdateEventType.PREPARE);
		OnUpdate (uArg);

		// Array.Sort works in place, so the caller's array is reordered too.
		Array.Sort (manifestList);

		foreach (Manifest m in manifestList) {
		    // process manifest
		    if (log.IsDebugEnabled) {
			log.Debug ("Install:" + m.Description);
		    }
		    //raise event
		    uArg = new UpdateEventArgs (UpdateEventType.MANIFESTSTART, m.Name, m.ManifestItems.Length);

		    OnUpdate (uArg);

		    // The flag is set before installing, so a manifest that later rolls back still
		    // triggers the reboot handling.
		    if (m.RebootRequired) {
			// set to need reboot if need to reboot
			reboot = true;
		    }

		    // the installers read the manifest's own backup choice
		    myConfig ["BackupFiles"] = m.BackupFiles;

		    //set-up the customInstaller - controls installation
		    MasterInstaller customInstaller = new MasterInstaller (UpdateEvntHndlr);
		    IDictionary savedState = new Hashtable ();
		    string logFile = null;
		    string[] parms;

		    // true.Equals matches only a boxed bool true; a string "true" in the config does not
		    // enable console logging.
		    if (true.Equals (myConfig ["LogToConsole"])) {
			parms = new string[1];
			parms [0] = "/LogToConsole";
		    }
		    else {
			parms = new string[0];
		    }

		    // An empty string is treated like a missing key, and null goes to InstallContext as
		    // the log file.
		    if ((myConfig ["InstallLogFile"] != null) && (!myConfig ["InstallLogFile"].Equals (""))) {
			logFile = myConfig ["InstallLogFile"].ToString ();
		    }

		    InstallContext myContext = new InstallContext (logFile, parms);

		    customInstaller.Context = myContext;

		    // add "installers" for each item in the manifest
		    foreach (ManifestItem mi in m.ManifestItems) {
			if (log.IsDebugEnabled) {
			    log.Debug ("  " + mi.Name);
			}

			Installer tmpInstaller = InstallerFactory.GetInstaller (mi, UpdateEvntHndlr);
			tmpInstaller.Context = myContext;
			customInstaller.Installers.Add (tmpInstaller);
		    }

		    try {
			// Perform the Install and Commit phases of the installation
			if (log.IsDebugEnabled) {
			    log.Debug ("Call the 'Install' method");
			}
			// The same savedState dictionary must reach Install, Commit and Rollback so each phase
			// sees the others' state.
			customInstaller.Install (savedState);
			if (log.IsDebugEnabled) {
			    log.Debug ("Call the 'Commit' method");
			}
			customInstaller.Commit (savedState);

			// update workk
			myConfig ["Version"] = m.FinalVersion;
		    }

		    catch (Exception myEx) {
			log.Error ("Error while applying updates", myEx);
			if (true.Equals (myConfig ["LogToConsole"])) {
			    Console.WriteLine (myEx.Message);
			}
			if (log.IsDebugEnabled) {
			    log.Debug ("Call the 'Rollback' method");
			}
			// Undo any changes if the installation fails.
			customInstaller.Rollback (savedState);
			failed = true;
		    }

		    //raise event
		    uArg = new UpdateEventArgs (UpdateEventType.MANIFESTEND, m.Name);
		    OnUpdate (uArg);
		}

		//raise event
		uArg = new UpdateEventArgs (UpdateEventType.CLEANUP);
		OnUpdate (uArg);

		// remove pending
		if (myConfig ["UpdatePending"] != null) {
		    myConfig.Remove ("UpdatePending");
		}

		// With a pending reboot the staging folder and TempDir key are kept.
		if (!reboot) {
		    // remove temp_dir if no immediate reboot
		    DirectoryInfo myTemp = new DirectoryInfo (myConfig ["TempDir"].ToString ());
		    myTemp.Delete (true);
		    myConfig.Remove ("TempDir");
		}
		// serialize config
		ClientUtils.SaveConfig (myConfig);

		//raise event
		uArg = new UpdateEventArgs (UpdateEventType.FINISHED);
		OnUpdate (uArg);

		//viewer stop
		if ((myConfig ["ShowApplyProgressForm"] != null) && (Convert.ToBoolean (myConfig ["ShowApplyProgressForm"]) == true)) {
		    progressForm.Close ();
		}

		// failed was set if any manifest rolled back.
		dialogResult = failed ? ResultCodes.Code.Failed : ResultCodes.Code.Success;
	    }
	    else {
		dialogResult = ResultCodes.Code.DialogAbort;
	    }

	    //suggest reboot?
	    if (reboot) {
		if (log.IsDebugEnabled) {
		    log.Debug ("Reboot required");
		}
		ClientUtils clientUtils = new ClientUtils ();

		// Only an explicit false shuts down without asking; a missing key or true leads to the
		// Yes/No prompt.
		if ((myConfig ["PromptBeforeReboot"] != null) && (!Convert.ToBoolean (myConfig ["PromptBeforeReboot"]))) {
		    if (log.IsDebugEnabled) {
			log.Debug ("Call Shutdown()");
		    }
		    clientUtils.Shutdown ();
		}
		else {
		    // serialize config
		    ClientUtils.SaveConfig (myConfig);

		    if (MessageBox.Show ("This update requires Windows to be restarted.  To restart Windows now, click Yes. I fyou would like to restart Windows yourself later, click No.", "Reboot Required", MessageBoxButtons.YesNo) == DialogResult.Yes) {
			if (log.IsDebugEnabled) {
			    log.Debug ("Call Shutdown()");
			}
			clientUtils.Shutdown ();
		    }
		}
	    }

	    return dialogResult;
	}

	//raise an event on progress thru an update
	public virtual void OnUpdate (UpdateEventArgs e) {
	    if (UpdateEvntHndlr != null) {
		UpdateEvntHndlr (this, e);
	    }
	}

    }
}
