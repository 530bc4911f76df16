/*
 * Applies an array of fetched manifests and returns a result code, exposing an update event plus a
 * method taking its arguments.
 */
using System;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Summary description for IUpdateProcessor.
	/// </summary>
    public interface IUpdateProcessor : IDisposable
    {
        ResultCodes.Code DoUpdate(WebService.Manifest[] manifest);

        event UpdateEventHandler UpdateEvntHndlr;

        void OnUpdate(UpdateEventArgs e);
    }
}
