using System;
using System.Collections;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Asks the update service, through the plain SOAP proxy set up from the settings.
	/// </summary>
	public class UpdateProxy : IUpdateProxy
	{
		private UpdateService service;
		private bool updateAvailable;

		public UpdateProxy(Config config)
		{
			service = ClientUtils.ConfigureWebService(new UpdateService(), config);
		}

		/// <summary>
		/// Without blocking, the call is begun and false returned; IsUpdateAvailableCallback takes
		/// the answer and the next non-blocking call returns it.
		/// </summary>
		public bool IsUpdateAvailable(bool block, string vendor, string app, string version)
		{
			if (block)
				return service.IsUpdateAvailable(vendor, app, version);
			service.BeginIsUpdateAvailable(vendor, app, version, new AsyncCallback(IsUpdateAvailableCallback), null);
			return updateAvailable;
		}

		public void IsUpdateAvailableCallback(IAsyncResult ar)
		{
			updateAvailable = service.EndIsUpdateAvailable(ar);
		}

		/// <summary>
		/// The manifests, or null when there are none; the caller needs the list itself, so it is
		/// always waited for.
		/// </summary>
		public ArrayList GetUpdateList(bool block, string vendor, string app, string version)
		{
			object[] manifests = service.GetUpdateList(vendor, app, version);
			return (manifests == null || manifests.Length == 0) ? null : new ArrayList(manifests);
		}
	}
}
