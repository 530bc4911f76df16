/*
 * Asks whether an update exists for a vendor, application and version, or gets their update list,
 * each with a block flag.
 */
using System;
using System.Collections;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Summary description for IUpdateProxy.
	/// </summary>
	public interface IUpdateProxy
	{
		bool IsUpdateAvailable(bool block, string vendor, string app, string version);

		void IsUpdateAvailableCallback(IAsyncResult ar);

		ArrayList GetUpdateList(bool block, string vendor, string app, string version);

	}
}
