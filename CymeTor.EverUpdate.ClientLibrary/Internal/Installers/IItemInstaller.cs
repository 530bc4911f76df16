/*
 * Lets an installer be given the manifest item it should install and the update event handler it
 * works with, both settable.
 */
using System.Windows.Forms;
using CymeTor.EverUpdate.Client.WebService;
using CymeTor.EverUpdate.Client;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	#region ItemInstaller
	/// <summary>
	/// Summary description for ItemInstaller.
	/// </summary>
	public interface IItemInstaller
	{
		UpdateEventHandler UpdateEventHndlr{get; set;}
		CymeTor.EverUpdate.Client.WebService.ManifestItem ManifestItemToInstall{get; set;}
	}
	#endregion
}
