/*
 * Wraps log4net statically: the static initializer loads log4net settings from the application
 * configuration on first use, and every method writes through the one named logger it returns.
 */
using System;
using log4net;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Журнал сервера (log4net, логгер "SmartBudget.Services", настройка в web.config)
    /// </summary>
    public static class Logger
    {
        private static readonly ILog m_log = InitLog();

        /// <summary>
        /// Configure runs only once, because the static field is initialized once per application
        /// domain.
        /// </summary>
        private static ILog InitLog()
        {
            log4net.Config.XmlConfigurator.Configure();
            return LogManager.GetLogger("SmartBudget.Services");
        }

        public static void Debug(string message)
        {
            m_log.Debug(message);
        }

        public static void Info(string message)
        {
            m_log.Info(message);
        }

        public static void Warn(string message)
        {
            m_log.Warn(message);
        }

        public static void Error(string message)
        {
            m_log.Error(message);
        }

        public static void Error(string message, Exception exception)
        {
            m_log.Error(message, exception);
        }

        public static void Error(Exception exception)
        {
            // The exception's message becomes the log text and the exception itself is attached.
            m_log.Error(exception.Message, exception);
        }
    }
}
