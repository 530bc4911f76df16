/*
 * Checks for, downloads and stages updates, or returns an already staged set. With no
 * UpdatePending entry in the config, it may prompt, asks the update proxy for the manifest list,
 * may ask for download confirmation, then pulls each item's payload through the WSE service into a
 * fresh temp folder. It then serializes the manifests there, records that folder under
 * UpdatePending and saves the config. With UpdatePending set, it deserializes the staged manifests
 * instead. Each stage raises an event through ManifestEvntHndlr, and an optional progress form is
 * shown and closed around the download.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Diagnostics;
using log4net;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.UI;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client {
    public class ManifestProcessorImpl : IManifestProcessor, IDisposable {
	static readonly ILog log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

	/// <summary>
	/// Shared config: it is read for prompts, keys and the service URL, and written back with
	/// TempDir, BackupFiles and UpdatePending before SaveConfig persists it.
	/// </summary>
	Config myConfig;
	/// <summary>
	/// The last fetched list; it is set to null on every abort or no-update path.
	/// </summary>
	Manifest[] manifestList;
	/// <summary>
	/// Only set when ShowDownloadProgressForm is true; Dispose closes it if it is still referenced.
	/// </summary>
	AbstractDownloadProgressForm progressForm;

	//event handler for viewer events
	public event ManifestEventHandler ManifestEvntHndlr;

	public ManifestProcessorImpl(Config config) {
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

	~ManifestProcessorImpl() {
	    Dispose (false);
	}
	/// <summary>
	/// rtnCode outcomes: Success after a full download, DialogAbort, NoUpdatesAvail, or Failed with
	/// a null return on any exception; the staged-list path leaves it at DialogOK.
	/// </summary>
	public Manifest[] FetchManifestList (out ResultCodes.Code rtnCode) {
	    rtnCode = ResultCodes.Code.DialogOK;

	    if (log.IsDebugEnabled) {
		log.Debug ("Begin FetchManifestList");
	    }

	    try {
		OnManifestEvent (new ManifestEventArgs (ManifestEventType.START));

		if (log.IsDebugEnabled) {
		    log.Debug ("UpdatePending:" + myConfig ["UpdatePending"]);
		}
		// A null entry means nothing is staged yet; any value is taken as the folder of a previous
		// download and no network call is made.
		if (myConfig ["UpdatePending"] == null) {
		    // A missing key counts as true, so only an explicit false skips the prompt; the same
		    // default applies to PromptBeforeDownload.
		    if ((myConfig ["PromptBeforeCheckForUpdate"] == null) || (Convert.ToBoolean (myConfig ["PromptBeforeCheckForUpdate"]))) {
			AbstractCheckForUpdatePrompt updatePrompt = CheckForUpdatePromptFactory.GetCheckForUpdatePrompt (myConfig);
			rtnCode = updatePrompt.ShowCheckForUpdateDialog (myConfig);
		    }

		    if (log.IsDebugEnabled) {
			log.Debug ("check for update:" + rtnCode.ToString ());
		    }

		    if (rtnCode == ResultCodes.Code.DialogOK) {
			OnManifestEvent (new ManifestEventArgs (ManifestEventType.FETCHMANIFESTSTART));

			// fetch list
			IUpdateProxy up = new UpdateProxy (myConfig);
			// Company, Application and Version must be present: ToString on a missing (null) entry
			// throws, which the outer catch turns into Failed.
			ArrayList mArray = up.GetUpdateList (true, myConfig ["Company"].ToString (), myConfig ["Application"].ToString (), myConfig ["Version"].ToString ());

			OnManifestEvent (new ManifestEventArgs (ManifestEventType.FETCHMANIFESTEND));

			// Only a null result means no updates; a non-null empty list still goes through the
			// prompt and an empty staging pass.
			if (mArray != null) {
			    if (log.IsDebugEnabled) {
				log.Debug ("reslt.Count:" + mArray.Count);
			    }
			    manifestList = (Manifest[]) mArray.ToArray (typeof (Manifest));
			    Array.Sort (manifestList);

			    if ((myConfig ["PromptBeforeDownload"] == null) || (Convert.ToBoolean (myConfig ["PromptBeforeDownload"]))) {
				AbstractDownloadConfirmPrompt dlPrompt = DownloadPromptFormFactory.GetDownloadPromptForm (myConfig);
				// Passed by ref, so the dialog can replace the array, and whatever it leaves is
				// what gets downloaded and staged.
				rtnCode = dlPrompt.ShowDownloadConfirmDialog (ref manifestList);
			    }
			    if (log.IsDebugEnabled) {
				log.Debug ("dowload:" + rtnCode.ToString ());
			    }

			    if (rtnCode == ResultCodes.Code.DialogOK) {
				//viewer init
				if ((myConfig ["ShowDownloadProgressForm"] != null) && (Convert.ToBoolean (myConfig ["ShowDownloadProgressForm"]) == true)) {
				    progressForm = DownloadProgressFormFactory.GetDownloadProgressForm (myConfig);
				    progressForm.ShowDownloadProgressForm (this, manifestList);
				}

				OnManifestEvent (new ManifestEventArgs (ManifestEventType.PAYLOADSTART, "", manifestList.Length));

				//fetch payload for each item in list
				String tempDir = ClientUtils.CreateRandomTempDir ();

				if (myConfig ["TempDir"] != null) {
				    myConfig ["TempDir"] = tempDir;
				}
				else {
				    myConfig.Add ("TempDir", tempDir);
				}

				UpdateServiceWse service = new UpdateServiceWse ();

				if (log.IsDebugEnabled) {
				    log.Debug ("EUService.Update:" + myConfig ["EUService.Update"]);
				}

				if (myConfig ["EUService.Update"] == null) {
				    throw new UpdateException ("EUService.Update key not defined in config space");
				}

				service = ClientUtils.ConfigureWebServiceWse (service, myConfig);

				service.Url = (string) myConfig ["EUService.Update"];

				foreach (Manifest m in manifestList) {
				    if (log.IsDebugEnabled) {
					log.Debug ("Download:" + m.Description);
				    }

				    OnManifestEvent (new ManifestEventArgs (ManifestEventType.MANIFESTSTART, m.Name, m.ManifestItems.Length));

				    // The manifest's backup choice is copied into the shared config before its
				    // items are fetched.
				    if (m.BackupFiles) {
					myConfig ["BackupFiles"] = true;
				    }
				    else {
					myConfig ["BackupFiles"] = false;
				    }

				    foreach (ManifestItem mi in m.ManifestItems) {
					if (log.IsDebugEnabled) {
					    log.Debug ("  " + mi.Name);
					}

					bool proceed = false;

					// Only these three item types are downloaded; any other type raises no fetch
					// events and writes no file.
					switch (mi.Type) {
					    case ItemType.Assembly:
					    case ItemType.File:
						proceed = true;

						break;

					    case ItemType.LockedFile:
						proceed = true;

						break;
					}

					if (proceed) {
					    OnManifestEvent (new ManifestEventArgs (ManifestEventType.FETCHITEMPAYLOADSTART));

					    //call the proxy class (Reference.cs) to get the
					    //appropriate payload file
					    service.GetManifestItemFile (mi.Id, myConfig ["Company"].ToString (), myConfig ["Application"].ToString (), myConfig ["Version"].ToString ());

					    //write the returned file to a temp directory
					    if (service.ResponseSoapContext.Attachments.Count == 1) {
						// The trailing separator keeps a sibling from passing the prefix test,
						// e.g. base "C:\t\abc\" rejects "C:\t\abcd\x" where "C:\t\abc" would
						// accept it.
						string baseDir = Path.GetFullPath (tempDir);
						if (!baseDir.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
						    baseDir += Path.DirectorySeparatorChar;
						}
						string archiveFile = Path.GetFullPath (Path.Combine (baseDir, mi.FileName));
						// A name such as "..\x" resolves above the folder and stops the whole
						// fetch; the outer catch reports Failed.
						if (!archiveFile.StartsWith (baseDir, StringComparison.OrdinalIgnoreCase)) {
						    throw new UpdateException ("Manifest item file name resolves outside the download folder: " + mi.FileName);
						}
						ClientUtils.WriteToFile (archiveFile, service.ResponseSoapContext.Attachments [0].Stream);

						//Set the create and modified dates
						File.SetCreationTime (archiveFile, mi.CreateDate);
						File.SetLastWriteTime (archiveFile, mi.LastUpdate);
					    }

					    OnManifestEvent (new ManifestEventArgs (ManifestEventType.FETCHITEMPAYLOADEND));
					}
				    }
				    OnManifestEvent (new ManifestEventArgs (ManifestEventType.MANIFESTEND));
				}

				// Manifests are written before UpdatePending is set and saved, so a later run only
				// finds a pending folder once its manifest file exists.
				ClientUtils.SerializeManifests (tempDir, manifestList);
				myConfig ["UpdatePending"] = tempDir;
				ClientUtils.SaveConfig (myConfig);

				OnManifestEvent (new ManifestEventArgs (ManifestEventType.PAYLOADEND));

				//viewer finish
				if ((myConfig ["ShowDownloadProgressForm"] != null) && (Convert.ToBoolean (myConfig ["ShowDownloadProgressForm"]) == true)) {
				    progressForm.Close ();
				}

				// Success is set only here, after every payload is staged.
				rtnCode = ResultCodes.Code.Success;

				return manifestList;
			    }
			    else {
				// Declining the download raises PAYLOADEND without a PAYLOADSTART, then FINISHED
				// below.
				OnManifestEvent (new ManifestEventArgs (ManifestEventType.PAYLOADEND));
				manifestList = null;
				rtnCode = ResultCodes.Code.DialogAbort;
			    }
			}
			else {
			    // no updates available
			    manifestList = null;
			    rtnCode = ResultCodes.Code.NoUpdatesAvail;
			}
		    }
		    else {
			manifestList = null;
			rtnCode = ResultCodes.Code.DialogAbort;
		    }

		    OnManifestEvent (new ManifestEventArgs (ManifestEventType.FINISHED));

		    return manifestList;
		}
		else {
		    // deserialize the file information, return that list
		    OnManifestEvent (new ManifestEventArgs (ManifestEventType.FINISHED));
		    try {
			// rtnCode is still DialogOK here, so callers must accept that as well as Success for a
			// staged list.
			return ClientUtils.DeSerializeManifests (myConfig ["UpdatePending"].ToString ());
		    }

		    catch (Exception) {
			// Dropping the key makes the retry take the fresh-check path; the removal is only
			// saved if that path reaches SaveConfig.
			myConfig.Remove ("UpdatePending");
			return this.FetchManifestList (out rtnCode);
		    }
		}
	    }

	    catch (Exception e) {
		// Every failure returns null and raises DOWNLOADFAILED in place of FINISHED.
		if (log.IsErrorEnabled) {
		    log.Error ("Error Processing Manifest", e);
		}
		rtnCode = ResultCodes.Code.Failed;
		OnManifestEvent (new ManifestEventArgs (ManifestEventType.DOWNLOADFAILED));
		return null;
	    }
	}

	//raise an event on progress thru manifest download
	public virtual void OnManifestEvent (ManifestEventArgs e) {
	    if (ManifestEvntHndlr != null) {
		ManifestEvntHndlr (this, e);
	    }
	}

    }
}
