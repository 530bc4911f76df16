/*
 * Runs a manifest item's program as an install step and reports each installer phase through the
 * item's event handler. Install works out the program path, starts it without the shell and goes
 * on without waiting for it to finish. Commit, Rollback and Uninstall only raise their events, so
 * nothing the started program did is undone.
 */
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using CymeTor.EverUpdate.Client.Internal.Installers;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Runs the item's program during Install: FileName in TargetPath, which is relative to the
	/// application's startup location as for FileInstaller, with the item's Args. A program that
	/// cannot start throws, so the session rolls back.
	/// </summary>
	public class RunInstaller : Installer
	{
		private UpdateEventHandler updateHndlr;
        private ManifestItem manifestItem;

        public RunInstaller(ManifestItem ManifestItemToInstall,UpdateEventHandler UpdateEventHndlr) 
        {
            this.manifestItem = ManifestItemToInstall;
            this.updateHndlr=UpdateEventHndlr;
        }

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

        public override void Install(IDictionary mySavedState)
        {
            Raise(UpdateEventType.ITEMSTART);

            // Path tokens are replaced before combining, and the slashes are normalized after it,
            // so a FileName written with '/' is matched too.
            string fileFullPath = Path.Combine(PathUtils.ReplacePathTokens(manifestItem.TargetPath), manifestItem.FileName).Replace('/','\\');
            string program = "";
            // The part after the first '\' is joined to the startup folder, so "..\tools\a.exe"
            // becomes StartupPath\tools\a.exe.
            if (fileFullPath.StartsWith(@".\") || fileFullPath.StartsWith(@"..\"))
                program = Path.Combine(System.Windows.Forms.Application.StartupPath, fileFullPath.Substring(fileFullPath.IndexOf('\\') + 1).Replace('\\', Path.DirectorySeparatorChar));
            ProcessStartInfo startInfo = new ProcessStartInfo(program, manifestItem.Args);
            startInfo.UseShellExecute = false;
            // Dispose only releases the process handle. The exit code is never read.
            Process.Start(startInfo).Dispose();

            Raise(UpdateEventType.ITEMEND);
        }

        public override void Commit(IDictionary mySavedState)
        {
            Raise(UpdateEventType.ITEMCOMMIT);
        }

        public override void Rollback(IDictionary mySavedState)
        {
            Raise(UpdateEventType.ITEMROLLEDBACK);
        }

        public override void Uninstall(IDictionary mySavedState)
        {
            Raise(UpdateEventType.ITEMUNINSTALL);
        }

        /// <summary>
        /// Events are skipped when no handler is set, and each one carries the item's FileName.
        /// </summary>
        private void Raise(UpdateEventType type)
        {
            if (updateHndlr != null)
                updateHndlr.Invoke(this,new UpdateEventArgs(type,manifestItem.FileName));
        }
	}
}
