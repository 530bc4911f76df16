using System;

using log4net;

using CymeTor.Common.Exception;

namespace CymeTor.EverUpdate.Client.Internal.Installers 
{
    /// <summary>
    /// InstallerException
    /// </summary>
    public class InstallerException : CymeTor.Common.Exception.LoggedSystemException
    {
	    /// <param name="message">
	    /// Please see the Message property for a description.
	    /// </param>
	    public InstallerException (string message) : base(message)
	    {
            // Each construction logs the message once at error level, so callers do not log it
            // again.
            if(log.IsErrorEnabled){log.Error(message);}
            
            if(log.IsDebugEnabled){ log.Debug(Environment.StackTrace);}
	    }

	    /// <param name="message">
	    /// Please see the Message property for a description.
	    /// </param>
	    /// <param name="source">
	    /// Please see the Source property for a description.
	    /// </param>
	    public InstallerException (string message, Exception source) : base(message,source)
	    {
            if(log.IsErrorEnabled){log.Error(message);}

            // source is dereferenced without a check, so a null inner exception makes this
            // constructor throw.
            if(log.IsErrorEnabled){ log.Error("Caused by:"+source.Message);}  
           
            if(log.IsDebugEnabled){ log.Debug(Environment.StackTrace);}
	    }

	    private static readonly ILog log =log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
