// Stand-in for the object-relational mapper's logging and configuration interfaces
// (outside code that no registry serves): only the members that this project calls.
using System;

namespace Ojb.Net.Framework.Logging
{
    /// <summary>A logger plug-in of the mapper.</summary>
    public interface ILogger
    {
        void debug(object message);
        void debug(object message, Exception e);
        void info(object message);
        void info(object message, Exception e);
        void warn(object message);
        void warn(object message, Exception e);
        void error(object message);
        void error(object message, Exception e);
        void fatal(object message);
        void fatal(object message, Exception e);
        bool isEnabledFor(int priority);
    }
}

namespace Ojb.Net.Framework.Configuration
{
    /// <summary>A configuration handed to a plug-in.</summary>
    public interface IConfiguration
    {
    }

    /// <summary>A plug-in that the mapper configures after making it.</summary>
    public interface IConfigurable
    {
        void Configure(IConfiguration config);
    }
}

namespace Ojb.Net.Core.Logging
{
    using Ojb.Net.Framework.Configuration;

    /// <summary>The logging part of the mapper's configuration.</summary>
    public interface ILoggingConfiguration : IConfiguration
    {
        /// <summary>The level name (DEBUG, INFO, WARN, ERROR, FATAL) set for a logger.</summary>
        string GetLogLevel(string loggerName);
    }

    /// <summary>The logging levels, lowest first.</summary>
    public sealed class LoggingLevel
    {
        public const int DEBUG = 0;
        public const int INFO = 1;
        public const int WARN = 2;
        public const int ERROR = 3;
        public const int FATAL = 4;

        private LoggingLevel()
        {
        }
    }
}
