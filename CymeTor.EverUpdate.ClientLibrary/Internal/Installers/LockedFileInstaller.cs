using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Configuration.Install;

using CymeTor.EverUpdate.Client.Internal.Installers;
using CymeTor.EverUpdate.Client.WebService;
using System.Windows.Forms;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Summary description for LockedFileInstaller.
	/// </summary>
	public class LockedFileInstaller : FileInstaller
	{
		public LockedFileInstaller()
		{
		}
        /// <summary>
        /// The chained base constructor is the parameterless one, so the fields are assigned here
        /// directly.
        /// </summary>
        public LockedFileInstaller(ManifestItem ManifestItemToInstall,UpdateEventHandler UpdateEventHndlr) 
        {
            this.manifestItem = ManifestItemToInstall;
            this.updateHndlr=UpdateEventHndlr;
        }


		/// <summary>
		/// When the target exists, the file is staged and swapped by rename-on-reboot entries
		/// instead of being overwritten. Only a missing target is copied directly.
		/// </summary>
		public override void Install(IDictionary mySavedState)
		{
            try
            {
                StringDictionary parameters = Context.Parameters;
                Config config = Config.Instance;

                LogDebug("Install: "+ manifestItem.FileName);

                if (updateHndlr != null)
                    updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMSTART,this.manifestItem.FileName));

                String destDir = System.Windows.Forms.Application.StartupPath.Replace('/','\\');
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
                    // Searches the prefix and one character more, so everything after "..\" is kept.
                    int lastIx = fileFullPath.LastIndexOf('\\',3);
                    int len=-1;
                    if(lastIx > 3)
                        len = lastIx-3;
                    else
                        len = fileFullPath.Length-3;

                    //trim off the relative path input "..\" and prepend the destDir for an absolute path.
                    destName = fileFullPath.Substring(3,len);
                    destName=Path.Combine(destDir,destName);
                
                }

                CheckWithinDirectory(destDir, destName);


                if (File.Exists(destName))
                { //file needs moving, all of this should really be in Installer.install
                    // A random hex suffix keeps repeated updates from reusing the same name.
                    string moveDestName = Path.Combine(destDir,updateFileName+"_BAK_"+ClientUtils.GetRandomBytesAsHexString(4));
                    string sourceName = Path.Combine((String)config["TempDir"],updateFileName);
                    // Both paths are checked before any registry entry is written, so a bad path
                    // fails with nothing queued.
                    CheckWithinDirectory(destDir, moveDestName);
                    CheckWithinDirectory((String)config["TempDir"], sourceName);
                    string backupFileName =moveDestName;

                    // A missing BackupFiles counts as true here, matching the unlocked install.
                    if (config["BackupFiles"] == null || (bool)config["BackupFiles"] == true)
                    {
                        backupFileName=GetBackupFileName(mySavedState,updateFileName);
                    
                        // This rename entry is queued first. At reboot the live file moves to the
                        // backup before the new file takes its name.
                        ClientUtils.AddFileRenameRegEntry(destName, backupFileName);
                        // The undo entry is only kept in memory until MasterInstaller calls Close.
                        // It records the backup path that was queued.
                        LockedFileUndoLog.GetInstance().AddUndoEntry(destName, backupFileName,sourceName);
                    }

                    String installFileName = destName+"_INS_"+ClientUtils.GetRandomBytesAsHexString(4);
                    // The new file is copied beside the locked one under an _INS_ name, which
                    // stays free while the target is in use.
                    CopyFile(sourceName, installFileName);
                    // This must come after the backup rename so the reboot pass frees destName
                    // first.
                    ClientUtils.AddFileRenameRegEntry(installFileName, destName);
                    // Rollback takes back what was queued and staged for this item.
                    mySavedState["LockedFile " + manifestItem.FileName] = new string[] { destName, backupFileName, installFileName };
                }
                else
                { 
                    //no overwrite, install normally
                    InstallUnlockedFile(mySavedState);
                }

                LogDebug("Installed: "+ manifestItem.FileName);
                if (updateHndlr != null)
                    updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMEND,manifestItem.FileName));
            }
            catch(Exception e)
            {
                throw new InstallerException("Error during locked file Install",e);
            }

		}


		/// <summary>
		/// Nothing runs at once. Any rename entries queued during Install still stand.
		/// </summary>
		public override void Uninstall(IDictionary mySavedState)
		{
			LogDebug("Uninstall: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMUNINSTALL,manifestItem.FileName));
			
            //We don't have to do anything here, since we either moved the fiel we wnate to
            //overwrite to a backup location, or we installed a new file normally.

			LogDebug("Uninstalled: "+ manifestItem.FileName);

		}

		/// <summary>
		/// The rename entries queued by Install are removed and the staged copy deleted, so a
		/// rolled-back locked install is not applied at the next reboot.
		/// </summary>
		public override void Rollback(IDictionary mySavedState)
		{
			LogDebug("Rollback: "+ manifestItem.FileName);

            string[] queued = (string[])mySavedState["LockedFile " + manifestItem.FileName];
            if (queued != null)
            {
                ClientUtils.RemoveFileRenameRegEntry(queued[0], queued[1]);
                ClientUtils.RemoveFileRenameRegEntry(queued[2], queued[0]);
                File.Delete(queued[2]);
            }

			LogDebug("Rollback succeeded: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMROLLEDBACK,manifestItem.FileName));

            
		}

		public override void Commit(IDictionary mySavedState)
		{
			LogDebug("Commit: "+ manifestItem.FileName);

            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(UpdateEventType.ITEMCOMMIT,manifestItem.FileName));

			LogDebug("Comitted: "+ manifestItem.FileName);
		}

        private static void CheckWithinDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir == null || baseDir.Length == 0 ? "." : baseDir).TrimEnd('\\') + "\\";
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new InstallerException("Path is outside of " + baseDir + ": " + path);
        }


	}
}
