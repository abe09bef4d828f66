/*
 * Checks whether a SQL Server connection string can open a connection, and reports the outcome
 * without throwing. TestConnection returns a string with the KSS:: prefix. On its first real check
 * it also loads the SqlInitCommand setting into SqlHelper.PreSqlCommand, guarded by the static
 * m_sqlInitialized flag. TestSqlConnection returns an SqCnTrOb result instead. Both open and at
 * once close a fresh connection. Both log the connection string only after passing it through
 * Utils.CleanConnectionString.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using VALSANO.Web.SmartBudget.KSPrimary;
using ms = VALSANO.Web.SmartBudget.KSPrimary.Misc;
using VALSANO.Web.SmartBudget.Services;
using Microsoft.ApplicationBlocks.Data;
// ReSharper disable once CheckNamespace
namespace VALSANO.Web.SmartBudget.Services
{
    public static class AuthorizationService
    {
        /// <summary>
        /// Set once SqlInitCommand has been copied into SqlHelper.PreSqlCommand. Being static, it
        /// lasts for the whole application domain, so later changes to that setting are not picked
        /// up.
        /// </summary>
        static bool m_sqlInitialized;
        /// <summary>
        /// Проверка соединения
        /// </summary>
        /// <param name="connectionString">строка соединения</param>
        /// <param name="testDBConnection"></param>
        /// <returns>KSS::... - системное сообыение, все остальное - ошибка СУБД</returns>
        [Obsolete("Метод сервиса напрямую не использовать, usage: LoginManager.TestConnection")]
        public static string TestConnection(string connectionString, bool testDBConnection)
        {
            try
            {
                // With testDBConnection false, success is reported without connecting, logging or
                // loading the init command.
                if (testDBConnection == false)
                    return "KSS::" + "OK";
                Logger.Info(String.Format("Попытка установки соединения [{0}].", Utils.CleanConnectionString(connectionString)));
                if (m_sqlInitialized == false)
                {
                    SqlHelper.PreSqlCommand = Utils.GetWebConfigSettingValue("SqlInitCommand");
                    m_sqlInitialized = true;
                }
                using (var oConn = new SqlConnection(connectionString))
                {
                    oConn.Open();
                    oConn.Close();
                    return "KSS::" + "OK";
                }
            }
            catch (SqlException esqlEx)
            {
                Logger.Error(String.Format("Ошибка при попытке соединения [{0}] [{1}]", Utils.CleanConnectionString(connectionString), SqlCommon.DetailedSqlExceptionMessage(esqlEx)), esqlEx);
                // Failures also carry the KSS:: prefix, so only the exact string KSS::OK means
                // success. The detailed per-error text goes only to the log.
                return String.Format("KSS::{0}", esqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка при попытке соединения [{0}].", Utils.CleanConnectionString(connectionString)), ex);
                return String.Format("KSS::{0}", ex.Message);
            }
        }
        /// <summary>
        /// Проверка соединения
        /// </summary>
        /// <param name="connectionString">строка соединения</param>
        /// <returns>результат структура данных</returns>
        public static SqCnTrOb TestSqlConnection(string connectionString)
        {
            Logger.Debug(String.Format("Проверка соединения {0}", Utils.GetConnParams(connectionString)));
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(connectionString);
                conn.Open();
                conn.Close();
                Logger.Debug(String.Format("Соединение установлено. {0}", Utils.GetConnParams(connectionString)));
                return new SqCnTrOb("SUCCESS", "");
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(String.Format("Не удалось установить соединение [{0}]", Utils.CleanConnectionString(connectionString)), sqlEx);
                // Error 18456 is reported as LOGIN FAILED so callers can tell rejected credentials
                // from other connection failures.
                if (sqlEx.Number == 18456) // Login failed
                    return new SqCnTrOb("LOGIN FAILED", sqlEx.Message);
                return new SqCnTrOb("FAILED", sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка при попытке соединения [{0}].", Utils.CleanConnectionString(connectionString)), ex);
                return new SqCnTrOb("FAILED", ex.Message);
            }
            finally
            {
                // Closes a connection that an exception left open. After a normal Close the state
                // is already Closed, so this does nothing.
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }
    }
    /// <summary>
    /// Rt holds SUCCESS, LOGIN FAILED or FAILED, and Er holds the exception message, empty on
    /// success. The constructor is internal, so other assemblies get only values returned from here
    /// or defaults with both fields null.
    /// </summary>
    public struct SqCnTrOb
    {
        public String Rt;
        public String Er;
        internal SqCnTrOb(string result, string errorMessage) { Rt = result; Er = errorMessage; }
    }
}
