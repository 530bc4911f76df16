/*
 * Maps a manifest item's type to the installer that applies it, handing each installer the item
 * and the update event handler.
 */
using System;
using System.Configuration.Install;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
	/// <summary>
	/// Gives the installer for a manifest item's type.
	/// </summary>
	public class InstallerFactory
	{
		public static Installer GetInstaller(ManifestItem item, UpdateEventHandler updateEventHndlr)
		{
			switch (item.Type)
			{
				// File and Assembly items go to the same installer.
				case ItemType.File:
				case ItemType.Assembly:
					return new FileInstaller(item, updateEventHndlr);
				case ItemType.LockedFile:
					return new LockedFileInstaller(item, updateEventHndlr);
				case ItemType.RegistryEntry:
					return new RegistryInstaller(item, updateEventHndlr);
				case ItemType.Run:
					return new RunInstaller(item, updateEventHndlr);
				// Reached only by a type value outside the cases above.
				default:
					throw new InstallerException("No installer for item type " + item.Type);
			}
		}
	}
}
