/*
 * Writes log entries to a text file, filtered by a severity level that Configure sets. Each
 * single-argument severity method calls its two-argument form. That form checks the level and
 * hands the entry to log. log reopens the file for every entry, appends a time and date line
 * naming this logger and the severity, then writes the message. The level stays 0 until Configure
 * maps the configured name onto a LoggingLevel constant.
 */
using System;
using System.IO;
using System.Configuration;

using Ojb.Net.Framework.Logging;
using Ojb.Net.Framework.Configuration;
using Ojb.Net.Core.Logging;

namespace CymeTor.Common.Util
{
    public class GaltarexLoggerImpl : ILogger, IConfigurable
    {
        private String name = null;
        /// <summary>
        /// Stays 0 until Configure runs; each severity method writes only when its LoggingLevel
        /// constant is at least this value.
        /// </summary>
        private int level = 0;

        public const String DFT_LOG_FILE_NAME = "galtarex.log";

        protected internal virtual int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        public virtual bool DebugEnabled
        {
            get
            {
                return LoggingLevel.DEBUG >= Level;
            }
        }

        /// <summary>
        /// The name is written in brackets on every entry and is also the key Configure uses to
        /// look up the level.
        /// </summary>
        public GaltarexLoggerImpl(System.String name)
        {
            this.name = name;
        }

        #region ILogger Members

        public virtual void debug(System.Object pObject)
        {
            debug( pObject, null );
        }

        public void debug(System.Object message, System.Exception t)
        {
            // Same comparison as DebugEnabled; the other severity methods use their own constant
            // in the same test.
            if (LoggingLevel.DEBUG >= Level)
            {
                log("DEBUG: ", message, t);
            }
        }

        public void info(System.Object pObject)
        {
            info(pObject, null);
        }

        public void info(System.Object message, System.Exception t)
        {
            if (LoggingLevel.INFO >= Level)
            {
                log("INFO: ", message, t);
            }
        }

        public void warn(System.Object pObject)
        {
            warn(pObject, null);
        }

        public void warn(System.Object message, System.Exception t)
        {
            if (LoggingLevel.WARN >= Level)
            {
                log("WARN: ", message, t);
            }
        }

        public void error(System.Object pObject)
        {
            error(pObject, null);
        }

        public void error(System.Object message, System.Exception t)
        {
            if (LoggingLevel.ERROR >= Level)
            {
                log("ERROR: ", message, t);
            }
        }

        public void fatal(System.Object pObject)
        {
            fatal(pObject, null);
        }

        public void fatal(System.Object message, System.Exception t)
        {
            if (LoggingLevel.FATAL >= Level)
            {
                log("FATAL: ", message, t);
            }
        }

        public virtual bool isEnabledFor(int priority)
        {
            return false;
        }

        #endregion

        protected internal virtual void log(String pHeader, System.Object pObject, System.Exception t)
        {
            String logFileName = "";
            try
            {
                logFileName =  ConfigurationSettings.AppSettings["CymeTor.Common.LOGFILE"];
            }
            catch (System.Exception)
            {
                // If reading the setting throws, fall back to galtarex.log in the directory named
                // by the TMP variable.
                logFileName = Path.Combine(Environment.GetEnvironmentVariable("TMP").ToString(), DFT_LOG_FILE_NAME);
            }

            StreamWriter sw = null;
            try
            {
                // A missing or empty setting takes the same fallback as a failed read.
                if (String.IsNullOrEmpty(logFileName))
                {
                    logFileName = Path.Combine(Environment.GetEnvironmentVariable("TMP").ToString(), DFT_LOG_FILE_NAME);
                }

                // OpenOrCreate keeps earlier content, and the seek to the end below makes each
                // entry append instead of overwriting the start of the file.
                FileStream fs = new FileStream(logFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                sw = new StreamWriter(fs);
                sw.BaseStream.Seek(0, System.IO.SeekOrigin.End);

                // The header is time, then date, then on the same line the bracketed name and
                // prefix, so a logger named Data logging a warning writes "[Data] WARN: ".
                sw.Write("{0} {1} ", DateTime.Now.ToShortTimeString(), DateTime.Now.ToShortDateString());
                sw.WriteLine("[" + this.name + "] " + pHeader);

                // For an exception only its Message reaches the file; its stack trace goes to
                // standard error.
                if (pObject != null && pObject is System.Exception)
                {
                    sw.WriteLine(((System.Exception)pObject).Message);
                    System.Console.Error.Write(((System.Exception)pObject).StackTrace);
                }
                else
                {
                    sw.WriteLine("" + pObject);
                }
                if (t != null)
                {
                    sw.WriteLine(t.Message);
                    System.Console.Error.Write(t.StackTrace);					
                }
            }
            catch (System.Exception e)
            {
                // Any failure while opening or writing surfaces as UtilException with the original
                // exception attached.
                throw new UtilException("Failure occured in GaltarexLoggerImpl.log", e);
            }
            finally
            {
                // Closing the writer also closes the file stream beneath it, so the file is
                // released after every entry, even after a failure.
                if (sw != null) sw.Close();
            }
        }


        #region IConfigurable Members

        public virtual void Configure(IConfiguration config)
        {
            // The cast throws InvalidCastException unless the configuration implements
            // ILoggingConfiguration.
            ILoggingConfiguration loggingConfig = ((ILoggingConfiguration) config);
            String level = loggingConfig.GetLogLevel(name);

            // Names are compared in upper case, so "debug" and "Debug" both match; any name not
            // listed below falls back to WARN.
            if (level.ToUpper().Equals("DEBUG"))
            {
                this.level = LoggingLevel.DEBUG;
            }
            else if (level.ToUpper().Equals("INFO"))
            {
                this.level = LoggingLevel.INFO;
            }
            else if (level.ToUpper().Equals("WARN"))
            {
                this.level = LoggingLevel.WARN;
            }
            else if (level.ToUpper().Equals("ERROR"))
            {
                this.level = LoggingLevel.ERROR;
            }
            else if (level.ToUpper().Equals("FATAL"))
            {
                this.level = LoggingLevel.FATAL;
            }
            else
            {
                this.level = LoggingLevel.WARN;
            }
        }

        #endregion
    }
}
