using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Configuration.Install;

using CymeTor.EverUpdate.Client.WebService;
using System.Windows.Forms;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// FileInstaller is a custom installer that installs or replaces a file.
	/// </summary>
    public class FileInstaller : AbstractInstaller,IItemInstaller		
    {
        ////////////////////////////////////////////////////////////////////////////////
        // Fields 
        ////////////////////////////////////////////////////////////////////////////////
        protected UpdateEventHandler updateHndlr;
        /// <summary>
        /// Must be set, by the constructor or the property, before any Install, Uninstall, Rollback
        /// or Commit call. Every override dereferences it.
        /// </summary>
        protected ManifestItem manifestItem;
        
        ////////////////////////////////////////////////////////////////////////////////
        // Constructors 
        ////////////////////////////////////////////////////////////////////////////////
		public FileInstaller()
		{
		}
        public FileInstaller(ManifestItem ManifestItemToInstall,UpdateEventHandler UpdateEventHndlr)
        {
            this.manifestItem = ManifestItemToInstall;
            this.updateHndlr=UpdateEventHndlr;
        }


        ////////////////////////////////////////////////////////////////////////////////
        // Properties 
        ////////////////////////////////////////////////////////////////////////////////
        public UpdateEventHandler UpdateEventHndlr
        {
            set{updateHndlr=value;}
            get{return updateHndlr;}
        }
        public ManifestItem ManifestItemToInstall
        {
            set{manifestItem=value;}
            get{return manifestItem;}
        }


        ////////////////////////////////////////////////////////////////////////////////
        // Methods
        ////////////////////////////////////////////////////////////////////////////////
        public override void Install(IDictionary mySavedState)
        {

            StringDictionary parameters = Context.Parameters;

            LogDebug("Install: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMSTART,this.manifestItem.FileName));
            
            // The plain installer never checks for locks. A file in use makes the copy throw and
            // the session then rolls back.
            InstallUnlockedFile(mySavedState);

            LogDebug("Installed: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMEND,manifestItem.FileName));

		}

        protected void InstallUnlockedFile(IDictionary mySavedState)
        {
            LogDebug("InstallUnlockedFile: "+ manifestItem.FileName);
           
            //Store InstalledFiles and current data in the mySavedState, so that the
            //actual installation can be rolled back if an error occurs
            Hashtable installedFiles;
            
            //get config values
            Config config = Config.Instance;
            // The destination is always resolved against the application's startup folder,
            // whatever the current directory is.
            String destDir = System.Windows.Forms.Application.StartupPath.Replace('/','\\');
            // The decrypted update is expected in TempDir under its plain manifest file name. Any
            // target path is ignored here.
            String decryptedFileName = Path.Combine((String)config["TempDir"],manifestItem.FileName);
            

            //Our source and dest destinations are tied the manifestItem
            //the manifestItem contains a target directory that may contain config path tokens
            //(like ${LIVEDIR}). Full path = TargetPath + FileName.
            //These Full Paths up to the file name are relative to the application's startup location.
            //We need to replace any path tokens.
            String updateFileName =  manifestItem.FileName.Replace('/','\\');
            String tempTargetPath =  PathUtils.ReplacePathTokens(manifestItem.TargetPath).Replace('/','\\');
            String fileFullPath = Path.Combine(tempTargetPath,updateFileName);

        
            // Any other TargetPath is relative to destDir too; an absolute one must lie inside it.
            String destName= Path.Combine(destDir,fileFullPath);

            if (fileFullPath.StartsWith(@".\"))
            {
                //trim off the relative path input ".\" and prepend the destDir for an absolute path.
                destName = Path.Combine(destDir,fileFullPath.Substring(2));
            }

            if (fileFullPath.StartsWith(@"..\"))
            {
                // LastIndexOf with startIndex 3 searches the prefix and one character more, so
                // the prefix's own '\' at index 2 is found, lastIx > 3 fails and everything after
                // "..\" is kept, also a one-character folder as in "..\a\b.dll".
                int lastIx = fileFullPath.LastIndexOf('\\',3);
                int len=-1;
                // With lastIx at or below 3, len = Length - 3, which keeps everything after the
                // prefix.
                if(lastIx > 3)
                    len = lastIx-3;
                else
                    len = fileFullPath.Length-3;

                //trim off the relative path input "..\" and prepend the destDir for an absolute path.
                destName = fileFullPath.Substring(3,len);
                // The "..\" form is also rooted in destDir, not in its parent. The containment
                // check below relies on this.
                destName=Path.Combine(destDir,destName);
                
            }

            CheckWithinDirectory(destDir, destName);
            CheckWithinDirectory((String)config["TempDir"], decryptedFileName);
            
            // The backup has to be taken before the copy. It captures the file being replaced, and
            // Rollback and Uninstall restore from it.
            String backupFileName = CheckForBackup(mySavedState,destName);

            //copy the decrypted file
            CopyFile(decryptedFileName,destName);

            // Every FileInstaller in one session shares this table through the saved state, keyed
            // by manifest file name.
            if (mySavedState["InstalledFiles"] == null)
            {    //create the saved state dictionary
                installedFiles = new Hashtable();
            }
            else
            {    //installation "chain" is intact
                installedFiles = (Hashtable)mySavedState["InstalledFiles"];
            }

            // Hashtable.Add throws on a duplicate key. Two manifest items with the same FileName
            // abort the install.
            installedFiles.Add(this.manifestItem.FileName,new InstalledFile(decryptedFileName,destName,backupFileName));
            // It is written back so the first installer's new table is what later installers and
            // the later phases find.
            mySavedState["InstalledFiles"] = installedFiles;

            LogDebug("InstallUnlockedFile done");
        }

        public override void Uninstall(IDictionary mySavedState)
        {
            LogDebug("Uninstall: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMUNINSTALL,manifestItem.FileName));
            
            //get config values
            Config config = Config.Instance;
            
            //get the installed files from the mySavedState
            Hashtable installedFiles = (Hashtable)mySavedState["InstalledFiles"];
            // A missing table or entry means this item never reached its record step, so there is
            // nothing to undo.
            if (installedFiles != null)
            {
                InstalledFile installedFile = (InstalledFile)installedFiles[this.manifestItem.FileName];
                if (installedFile != null)
                {
                    // Delete the installed file
                    File.Delete(installedFile.DestName);

                    // The backup brings the replaced file back.
                    if (installedFile.BackupName != null && installedFile.BackupName.Length > 0)
                        CopyFile(installedFile.BackupName, installedFile.DestName);
                }
            }
            
            LogDebug("Uninstalled: "+ manifestItem.FileName);
            
        }

        public override void Rollback(IDictionary mySavedState)
        {
            LogDebug("Rollback: "+ manifestItem.FileName);
            
            //get config values
            Config config = Config.Instance;
            
            // A missing BackupFiles counts as false: no backup was taken, so Rollback restores
            // nothing.
            if (config["BackupFiles"] != null && (bool)config["BackupFiles"] == true)
            {
                //get the installed files from the mySavedState
                Hashtable installedFiles = (Hashtable)mySavedState["InstalledFiles"];
                if (installedFiles != null)
                {
                    InstalledFile installedFile = (InstalledFile)installedFiles[this.manifestItem.FileName];
                    if (installedFile != null)
                    {
                        if (installedFile.BackupName != null && installedFile.BackupName.Length > 0)
                            CopyFile(installedFile.BackupName, installedFile.DestName);
                    }
                }
            }
            
            LogDebug("RollbackSucceeded: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMROLLEDBACK,manifestItem.FileName));

        }
        /// <summary>
        /// With backups on, Commit copies the temp source over the destination again.
        /// </summary>
        public override void Commit(IDictionary mySavedState)
        {
            LogDebug("Commit: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMCOMMIT,manifestItem.FileName));

            //get config values
            Config config = Config.Instance;
            // A missing BackupFiles counts as false here too, so Commit then does no copy.
            if (config["BackupFiles"] != null && (bool)config["BackupFiles"] == true)
            {
                //get the installed files from the mySavedState
                Hashtable installedFiles = (Hashtable)mySavedState["InstalledFiles"];
                if (installedFiles != null)
                {
                    InstalledFile installedFile = (InstalledFile)installedFiles[this.manifestItem.FileName];
                    if (installedFile != null)
                    {
                        CopyFile(installedFile.SourceName, installedFile.DestName);
                    }
                }
            }
            LogDebug("Committed: "+ manifestItem.FileName);
        }

        protected void CopyFile(string sourceName, string destName)
        {
            LogDebug("Copy "+sourceName + " to "+destName);
            // Overwrites an existing target. Missing or locked files throw and abort the phase.
            File.Copy(sourceName,destName,true);
        }

        /// <summary>
        /// Returns the backup path, or "" when backups are off or the destination does not exist
        /// yet. "" tells the undo paths to skip the restore.
        /// </summary>
        protected string CheckForBackup(IDictionary mySavedState, string destName)
        {
            string backupFileName="";

            Config config = Config.Instance;
            // A missing BackupFiles turns backups off.
            if (config["BackupFiles"] == null || (bool)config["BackupFiles"] != true)
                return "";

            
            if (File.Exists(destName))
            {
                backupFileName=GetBackupFileName(mySavedState,this.manifestItem.FileName);
                LogDebug("copy "+destName + " to "+backupFileName);

                if (this.updateHndlr != null)
                    updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.PREPARE,manifestItem.FileName));

                //actually copy the file
                File.Copy(destName, backupFileName,true);

                return backupFileName;

            }
            return "";
        }

        /// <summary>
        /// The backup folder is resolved once per session and cached in the saved state under
        /// BackupDir. Every item in the update then shares one folder.
        /// </summary>
        protected string GetBackupFileName(IDictionary mySavedState, string fileName)
        {
            string myBackupDir = "";

            //get backup folder path saved in mySaveSTate. Create it, if
            //it does not exist.
            if (mySavedState["BackupDir"]==null || mySavedState["BackupDir"].ToString().Equals(""))
            {
                myBackupDir = ClientUtils.GetBackupDir();
                myBackupDir = PathUtils.ReplacePathTokens(myBackupDir);
                if (!Directory.Exists(myBackupDir))
                    Directory.CreateDirectory(myBackupDir);

                mySavedState["BackupDir"] = myBackupDir;
            }
            else
            {
                myBackupDir = mySavedState["BackupDir"].ToString();
            }

            //original targetPath is replaced now, don't need to re-do it.

            string backupFileName =Path.Combine(myBackupDir,fileName);
            // A manifest FileName with "..\" segments could point the backup outside the folder.
            // This check makes that case throw.
            CheckWithinDirectory(myBackupDir, backupFileName);

            return backupFileName;
        }

        /// <summary>
        /// The trailing '\' on root stops a sibling such as "C:\App2" from matching "C:\App". An
        /// empty baseDir means the current directory.
        /// </summary>
        private static void CheckWithinDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir == null || baseDir.Length == 0 ? "." : baseDir).TrimEnd('\\') + "\\";
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new InstallerException("Path is outside of " + baseDir + ": " + path);
        }


		#region InstalledFile Class
		
        /// <summary>
        /// One record per installed file, stored in the saved state under InstalledFiles.
        /// </summary>
        internal class InstalledFile
		{
			public string SourceName;
			public string DestName;
			public string BackupName;
			internal InstalledFile(string sourceName, string destName, string backupName)
			{
				this.SourceName = sourceName;
				this.DestName   = destName;
				this.BackupName = backupName;
			}
		}
		#endregion
	}
}
