/*
 * Fetches one manifest item's file from the update web service. The endpoint URL comes from the
 * config key "EUService.Update". The call itself returns nothing, and the file arrives as a SOAP
 * attachment on the response.
 */
using System.IO;
using CymeTor.EverUpdate.Client.WebService;
using CymeTor.EverUpdate.Client.Internal;

namespace CymeTor.EverUpdate.Client
{
	public class BaseFunctions
	{
		public BaseFunctions()
		{}

		public static Stream GetmanifestItemFile(Config cfg, int itemId, string company, string appName, string ver)
		{
			UpdateServiceWse updateService = new UpdateServiceWse();

			if(cfg == null || cfg["EUService.Update"] == null)
				throw new UpdateException("EUService.Update key not defined in config space");

			updateService.Url = (string)cfg["EUService.Update"];
			updateService.GetManifestItemFile(itemId, company, appName, ver);

			// Zero or several attachments both yield null, so callers must handle a null stream.
			if(updateService.ResponseSoapContext.Attachments.Count == 1)
			{
				// There should only be one attachment
				return updateService.ResponseSoapContext.Attachments[0].Stream;
			}

			return null;
		}
	}
}
