/*
 * Fetches the manifest list with a result code, and exposes a manifest event plus a method taking
 * its event arguments.
 */
using System;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Summary description for IManifestProcessor.
	/// </summary>
	public interface IManifestProcessor : IDisposable
	{
		WebService.Manifest[] FetchManifestList(out ResultCodes.Code rtnCode);

		event ManifestEventHandler ManifestEvntHndlr;

		void OnManifestEvent(ManifestEventArgs e);
	}
}
