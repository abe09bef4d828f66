/*
 * Builds a proxy to the web service at SmartClientSettings.AppServer and hands it out only after
 * the service passes a connection test. It also packs data, a success flag and messages into
 * ServerQueryResult objects. Failures are returned in the result, not thrown, so callers check S
 * before they touch Service or D.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace KSCommon.Services
{
    /// <summary>
    /// Получение прокси веб-сервиса (с проверкой его доступности) и результатов вызова
    /// </summary>
    public static class ServiceWrapper
    {
        /// <summary>
        /// Only this exact reply counts as success; any other reply is a server error text that
        /// carries the same prefix.
        /// </summary>
        private const string OK_ANSWER = "KSS::OK";

        /// <summary>
        /// Прокси веб-сервиса SmartClientSettings.AppServer; сервис проверяет соединение с базой данных
        /// </summary>
        public static ServerGetResult GetService(string connectionString)
        {
            return GetService(connectionString, true);
        }

        /// <summary>
        /// Прокси веб-сервиса; testDataBase - проверить на сервисе и соединение с базой данных
        /// </summary>
        public static ServerGetResult GetService(string connectionString, bool testDataBase)
        {
            ServerGetResult result = new ServerGetResult();
            try
            {
                KSSmartService service = new KSSmartService(SmartClientSettings.AppServer);
                string answer = service.TestConnection(connectionString, testDataBase);
                if (answer == OK_ANSWER)
                {
                    result.S = true;
                    result.Service = service;
                    return result;
                }
                // A reply such as "KSS::Login failed" gives the user message "Нет соединения с
                // базой данных. Login failed", while the log message keeps the raw reply; S stays
                // false and Service stays null.
                result.U = string.Format("Нет соединения с базой данных. {0}", answer.Replace("KSS::", ""));
                result.L = answer;
            }
            catch (Exception ex)
            {
                // Network, SOAP and proxy errors all end here: the error is logged, the user
                // message gets the exception text and the log message gets the full exception with
                // its stack trace.
                ClientLogger.Error(string.Format("Веб-сервис {0} недоступен. ", SmartClientSettings.AppServer), ex);
                result.U = string.Format("Веб-сервис недоступен. {0}", ex.Message);
                result.L = ex.ToString();
            }
            return result;
        }

        public static ServerQueryResult GetResultObject(object data, bool success)
        {
            return GetResultObject(data, success, "", "");
        }

        public static ServerQueryResult GetResultObject(object data, Exception ex)
        {
            // ex must not be null; the result always has S set to false.
            return GetResultObject(data, false, ex.Message, ex.ToString());
        }

        public static ServerQueryResult GetResultObject(object data, bool success, string userMessage, string logMessage)
        {
            ServerQueryResult result = new ServerQueryResult();
            result.D = data;
            result.S = success;
            result.U = userMessage;
            result.L = logMessage;
            return result;
        }
    }
}
