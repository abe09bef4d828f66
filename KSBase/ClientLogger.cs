using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Allabex.Loggers;
using VALSANO.Web.SmartBudget.KSPrimary;
using log4net;
using log4net.Config;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// A singleton wrapper over the log4net logger "SmartBudget.Logging". Every static method goes
    /// through Current, so the first log call is what reads log.config.
    /// </summary>
    public class ClientLogger
    {
        private static readonly object syncRoot = new object();
        private readonly ILog log;

        private static readonly string configFileName = string.Format("{0}{1}{2}", Application.StartupPath,
                                                                      Path.DirectorySeparatorChar, "log.config");

        private static volatile ClientLogger m_current;

        /// <summary>
        /// ConfigureAndWatch makes log4net reload log.config whenever it changes, which is how
        /// SetLogLevel takes effect without a restart.
        /// </summary>
        private ClientLogger()
        {
            // установка конфигурации для loggerа
            XmlConfigurator.ConfigureAndWatch(new FileInfo(configFileName));
            // инициализация logger'a.
            log = LogManager.GetLogger("SmartBudget.Logging");
            // установка log'a по-умолчанию
            Logger.Current.Log = log;
        }

        /// <summary>
        /// Уровень логгированния
        /// Возможные варианты
        /// OFF - означает отсутствие записи логов.
        /// DEBUG - логгер в состоянии записывать как error, так и debug сообщения.
        /// ERROR - только ошибки
        /// </summary>
        public static string LogLevel
        {
            get
            {
                return GetLogLevel();
            }
            set
            {
                SetLogLevel(value);
            }
        }

        /// <summary>
        /// Writes the new level into log.config on disk. The change only applies once the file
        /// watcher reloads the configuration.
        /// </summary>
        private static void SetLogLevel(string logLevel)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.Load(configFileName);
                //при данном запросе мы получам не весь документ, а только его часть с указанием атрибута name="SmartBudget.Logging"
                XmlNode xmlNode = xmlDocument.SelectSingleNode("//logger[@name = 'SmartBudget.Logging']");
                if (xmlNode != null)
                {
                    XmlNode levelNode = xmlNode.SelectSingleNode("level");
                    if (levelNode != null)
                    {
                        // Nothing checks the value here. If the level element has no value
                        // attribute, this throws, and the catch below logs the error.
                        levelNode.Attributes["value"].Value = logLevel;
                    }
                }
                xmlDocument.Save(configFileName);
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Произошла ошибка при смене уровня логгирования", exc);
            }
        }

        /// <summary>
        /// Reports only DEBUG, ERROR or OFF. An INFO or WARN setting is reported as ERROR, because
        /// a logger at those levels still has error enabled.
        /// </summary>
        private static string GetLogLevel()
        {
            if (ClientLogger.Current.log.IsDebugEnabled) return "DEBUG";
            if (ClientLogger.Current.log.IsErrorEnabled) return "ERROR";
            return "OFF";
        }

        public static ClientLogger Current
        {
            get
            {
                // Double-checked locking; the field is volatile, so other threads never see a
                // half-built instance.
                if (m_current == null)
                {
                    lock (syncRoot)
                    {
                        if (m_current == null) m_current = new ClientLogger();
                    }
                }
                return m_current;
            }
        }

        /// <summary>
        /// Write debug information to log if LogLevel=debug
        /// </summary>
        /// <param name="message">the debug message</param>
        public static void Debug(string message)
        {
            // The IsXxxEnabled checks skip ExtractInfo, which walks the stack and is costly,
            // whenever the level is off.
            if (Current.log.IsDebugEnabled)
                Current.log.Debug(ExtractInfo(message));
        }

        /// <summary>
        /// Write information to log if LogLevel=info
        /// </summary>
        /// <param name="message">the information message</param>
        public static void Info(string message)
        {
            if (Current.log.IsInfoEnabled)
                Current.log.Info(ExtractInfo(message));
        }

        /// <summary>
        /// Write warning to log if LogLevel=warn
        /// </summary>
        /// <param name="message">the warning message</param>
        public static void Warn(string message)
        {
            if (Current.log.IsWarnEnabled)
                Current.log.Warn(ExtractInfo(message));
        }

        /// <summary>
        ///  Write error to log if LogLevel=error
        /// </summary>
        /// <param name="e">the exception that occured</param>
        public static void Error(string message, Exception e)
        {
            if (Current.log.IsErrorEnabled)
                Current.log.Error(ExtractInfo(message), e);
        }

        /// <summary>
        ///  Write error to log if LogLevel=error
        /// </summary>
        /// <param name="message">the error message</param>
        public static void Error(string message)
        {
            if (Current.log.IsErrorEnabled)
                Current.log.Error(ExtractInfo(message));
        }

        /// <summary>
        /// Logs only the exception message, without the stack trace and without caller information.
        /// </summary>
        public static void Error(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex", "Не инициализировано исключение.");
            if (Current.log.IsErrorEnabled)
                Current.log.Error(ex.Message);
        }

        /// <summary>
        ///  Write error to log if LogLevel=fatal
        /// </summary>
        /// <param name="message">the error message</param>
        public static void Fatal(string message)
        {
            if (Current.log.IsFatalEnabled)
                Current.log.Fatal(ExtractInfo(message));
        }        

        /// <summary>
        /// Получает информацию о вызвавшем логгирование коде
        /// </summary>
        /// <param name="message">собственное сообщение логгирования</param>
        /// <returns>формат <Файл> - <Метод>: <Сообщение></returns>
        private static string ExtractInfo(string message)
        {
            string method = null;
            string fileName = null;
            // Получаем информацию о логируемом методе
            for (int viewLogCallerLev = 2; viewLogCallerLev < 4; viewLogCallerLev++)
            {
                StackFrame sf = new StackFrame(viewLogCallerLev, true);
                method = sf.GetMethod().ToString();
                // Without debug symbols the file name is empty, so the loop moves on to the next
                // frame. If that frame also has no file, the last frame's method is used with an
                // empty file name.
                fileName = Path.GetFileName(sf.GetFileName());
                if (!Misc.IsStringEmpty(fileName))
                {
                    break;
                }
            }
            return string.Format("[{0} - {1}] {2}", fileName, method, message);
        }
    }
}
