/*
 * Tests whether the web service is reachable and, through it, whether it can open the configured
 * SQL connection, and reports both in a LoginResult. When the service is obtained, the string code
 * returned by TestSqlConnection is mapped onto SqlConnectResult, along with the server's error
 * text. A failed lookup or an exception marks the service unreachable and SQL as failed. Finally,
 * offline work is allowed only when SQL failed and a stored connection string exists for the
 * current settings.
 */
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using System;

namespace VALSANO.Web.SmartBudget.KSCore
{
    /// <summary>
    /// Вспомогательный класс для логинов, стыков с базой данных итд
    /// </summary>
    public static class LoginManager
    {
        /// <summary>
        /// Тестирование соединений
        /// </summary>
        public static LoginResult TestConnection()
        {
            ClientLogger.Debug(string.Format("Проверка соединения с веб-сервисом [{0}] и SQL-сервером {1}", SmartClientSettings.AppServer, Misc.GetConnectParams(SmartClientSettings.ConnectionString)));
            var result = new LoginResult();
            try
            {
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false);
                if (sgr.S)
                {
                    ClientLogger.Debug("Web-сервис, соединение ОК");
                    result.WebServiceAccessible = true;

                    SqCnTrOb resultStruct = sgr.Service.TestSqlConnection(SmartClientSettings.ConnectionString);
                    // Codes are compared exactly. Any other code, including null, falls to default
                    // as Failed, and in that case no error text is copied.
                    switch (resultStruct.Rt)
                    {
                        case "SUCCESS":
                            ClientLogger.Debug("SQL, соединение ОК");
                            result.SqlConnectResult = SqlConnectResult.Success;
                            break;
                        case "LOGIN FAILED":
                            ClientLogger.Debug("SQL, неверная комбинация имя пользователя, пароль");
                            result.SqlConnectResult = SqlConnectResult.LoginFailed;
                            result.SqlConnectErrorMessage = resultStruct.Er;
                            break;
                        case "FAILED":
                            ClientLogger.Debug(string.Format("SQL, не удалось установить соединение с SQL-сервером [{0}]", resultStruct.Er));
                            result.SqlConnectResult = SqlConnectResult.Failed;
                            result.SqlConnectErrorMessage = resultStruct.Er;
                            break;
                        default:
                            ClientLogger.Debug("SQL, не удалось установить соединение с SQL-сервером");
                            result.SqlConnectResult = SqlConnectResult.Failed;
                            break;
                    }
                }
                else
                {
                    // The lookup's message text is both logged and kept for the caller to show.
                    ClientLogger.Error(string.Format("Не удалось установить соединение с web-сервисом. {0}", sgr.U));
                    result.WebServiceAccessErrorMessage = sgr.U;
                    result.WebServiceAccessible = false;
                    result.SqlConnectResult = SqlConnectResult.Failed;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при проверке соединения, веб-сервис недоступен", ex);
                result.WebServiceAccessible = false;
                // The exception message is kept with the prefix "Ошибка соединения." so the user
                // sees why the service was unreachable.
                result.WebServiceAccessErrorMessage = string.Format("Ошибка соединения. {0}", ex.Message);
                result.SqlConnectResult = SqlConnectResult.Failed;
            }

            // Offline is only possible after a SQL failure, whether through the service or because
            // the service is down. For example, an unreachable service with a stored connection
            // string for the current user, password, server and database allows offline, while
            // LoginFailed never does.
            result.AllowOffline =
                (result.SqlConnectResult == SqlConnectResult.Failed) &&
                SmartClientSettings.HasConnectionString(SmartClientSettings.UserName, SmartClientSettings.Password, SmartClientSettings.SqlServer, SmartClientSettings.DataBase);

            return result;
        }
    }
}
