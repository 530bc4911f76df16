using System.Configuration.Install;
using CymeTor.EverUpdate.Client.Internal.Installers;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Holds a manifest item and handler but overrides no phase, so in a session it only runs the
	/// base Installer behaviour.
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

	}
}
