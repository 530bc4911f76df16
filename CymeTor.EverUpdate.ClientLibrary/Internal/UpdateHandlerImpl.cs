/*
 * Drives one update run by fetching the manifest list and then, unless the fetch aborted, failed
 * or found nothing new, passing that list to the update processor. Exceptions from either call are
 * rethrown as UpdateException with the original kept as inner exception.
 */
using System;
using System.Windows.Forms;

using log4net;

namespace CymeTor.EverUpdate.Client.Internal
{
	public class UpdateHandlerImpl : IUpdateHandler
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


		#region IUpdateHandler Implementation
		public void HandleProcessing(IManifestProcessor manProcessor, IUpdateProcessor updProcessor)
		{
			// Set only through FetchManifestList's out parameter, because both other paths throw
			// before it is read.
			ResultCodes.Code rtnCode;
			WebService.Manifest[] manifestList = null;

			if (log.IsDebugEnabled)
			{
				log.Debug("Begin HandleProcessing");
			}

			if(manProcessor != null)
			{
				try 
				{ 
					manifestList = manProcessor.FetchManifestList(out rtnCode);
					
					if (log.IsDebugEnabled)
					{
						log.Debug("FetchManifestList(out rtnCode) method returned " + Convert.ToInt32(rtnCode));
					}
				}
				catch(Exception e)
				{
					throw new UpdateException("Exception occured invoking  manProcessor.FetchManifestList(out rtnCode): " + e.Message, e);
				}
			}
			else
			{
				throw new UpdateException("IManifestProcessor was null");
			}

			// This null check comes after the fetch, so with a null update processor the manifests
			// are still fetched before the exception.
			if(updProcessor != null)
			{
				//if the install was aborted by the user stop processing
				switch(rtnCode)
				{
					case ResultCodes.Code.DialogAbort: 
					case ResultCodes.Code.Failed:
					{
						if (log.IsDebugEnabled)
						{
							log.Debug("Update aborted");
						}
						return;
					}
					default: 
					{
						//continue processing
						break;
					}
				}

				// A null list or NoUpdatesAvail ends quietly, while any other code goes on to
				// DoUpdate.
				if(manifestList != null && rtnCode != ResultCodes.Code.NoUpdatesAvail)
				{
					try
					{
						// DoUpdate's result code is only logged, since this method returns nothing
						// to its caller.
						rtnCode = updProcessor.DoUpdate(manifestList);

						if (log.IsDebugEnabled)
						{
							log.Debug(".DoUpdate(manifestList) method returned " + Convert.ToInt32(rtnCode));
						}
					}
					catch(Exception e)
					{
						throw new UpdateException("Exception occured invoking updProcessor.DoUpdate(manifestList): " + e.Message, e);
					}
				}
				else
				{
					if (log.IsDebugEnabled)
					{
						log.Debug("No updates available");
					}
					return;
				}
			}
			else
			{
				throw new UpdateException("IUpdateProcessor was null");
			}
		}
		#endregion
	}
}
