/*
 * Base for the item installers, giving them LogError and LogDebug, which write to log4net at the
 * matching level and also to the install context when its LogtoConsole parameter is true.
 */
using System;
using System.Configuration.Install;

using log4net;

namespace CymeTor.EverUpdate.Client.Internal.Installers
{
    public abstract class AbstractInstaller : Installer
    {
        protected void LogError(String msg)
        {
            if(log.IsErrorEnabled){log.Error(msg);}

            if (Context.IsParameterTrue("LogtoConsole"))
                Context.LogMessage(msg);
                        
        }
        protected void LogDebug(String msg)
        {
            if(log.IsDebugEnabled){log.Debug(msg);}

            if (Context.IsParameterTrue("LogtoConsole"))
                Context.LogMessage(msg);
        }

        /// <summary>
        /// GetCurrentMethod here names AbstractInstaller, so every subclass logs under this one
        /// logger.
        /// </summary>
        protected static readonly ILog log =log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
