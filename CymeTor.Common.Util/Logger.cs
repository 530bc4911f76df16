using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace CymeTor.Common.Util
{
	/// <summary> 
	/// This is singleton class is used to log specific messages to a file. By default the file is
	/// "galtarex.log" in the directory given by the TEMP environment variable.
	/// </summary>
	public sealed class Logger
	{
		private String fileName = "galtarex.log";
		private FileStream fs;
		private StreamWriter streamWriter;

		private static Logger m_Logger;
   
		// A private constructor is used so only this class can instantiate itself. This is part of the
		// singleton class pattern
		private Logger()
		{
			fileName = Environment.GetEnvironmentVariable("TEMP")+ "\\"+fileName;
		}
   
		public  String LogFileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		// Declare a public method name getInstance to get an instance of this singleton class. In that method,
		// we return our private static variable Instance.
		public static Logger getInstance()
		{
			if (m_Logger == null)
			{
				m_Logger = new Logger();
			}
			return m_Logger;
		}

		public void logMessage( String msg, String component, bool logMsgToFile)
		{
			String logMsg = "|" + DateTime.Now.TimeOfDay +" "+ DateTime.Now.ToShortDateString() + "|" + component + "|" + msg;
			if (logMsgToFile)
			{
				logToFile( logMsg );
			}
		}

		public void logMessage( String msg, bool logMsgToFile)
		{
			logMessage ( msg, "", logMsgToFile );
		}


		private void  logToFile( String logMessage )
		{
            try
            {
                initFileStream();
                streamWriter.WriteLine(logMessage);
                streamWriter.Flush();
            }
            catch (System.Exception e)
            {
                throw new UtilException("Failure occured in Logger.logToFile", e);
            }
		}

		private void  initFileStream()
		{
            try
            {
                if (streamWriter == null)
                {
                    fs = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, FileShare.ReadWrite);
                    fs.Seek(0, SeekOrigin.End);
                    streamWriter = new System.IO.StreamWriter(fs, Encoding.UTF8, 512);
                }
            }
            catch (System.Exception e)
            {
                throw new UtilException("Failure occured in Logger.initFileStream", e);
            }
		}
		
		private void  closeFileStream()
		{
            try
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                    streamWriter = null;
                }
            }
            catch (System.Exception e)
            {
                throw new UtilException("Failure occured in Logger.closeFileStream", e);
            }
        }
		
		~Logger()
		{
            try
            {
                closeFileStream();
            }
            catch (System.Exception)
            {
            }
		}
	}
}
