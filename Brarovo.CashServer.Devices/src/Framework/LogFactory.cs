using System;
using log4net;

namespace Brarovo.Framework.Common
{
    /// <summary>
    /// Hands out log4net loggers named after their class; where they write is set by the program's
    /// log4net configuration, and without one they write nothing.
    /// </summary>
    public sealed class LogFactory
    {
        public static readonly LogFactory Instance = new LogFactory();

        private LogFactory() {}

        public ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        public ILog GetLogger<T>()
        {
            return GetLogger(typeof(T));
        }
    }
}
