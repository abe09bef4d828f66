/*
 * Serves report settings addressed by report code or link. Each method opens its own connection,
 * catches every exception, logs it with the connection parameters and returns a failed
 * ServerQueryResult with a short and a detailed message instead of throwing. GetReportSettings
 * maps the code to a report name, may store the user's variant, and then hands off to
 * ReportService.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Отчеты нового вида: отчет задается кодом, у пользователя есть выбранный вариант настроек
    /// </summary>
    public static class NewReportService
    {
        /// <summary>
        /// Reads the value stored for one object and one user under the property whose object code
        /// is SQUERY_USER_VARIANT; the property link is looked up by subquery on every call.
        /// </summary>
        private const string VARIANT_SQL = "select value from object_var_values where link_up = @link and users = @user and property = (select top 1 link from s_objects where code = 'SQUERY_USER_VARIANT')";

        /// <summary>
        /// Настройки отчета с кодом reportCode; выбранный вариант запоминается за пользователем
        /// </summary>
        public static ServerQueryResult GetReportSettings(string connectionString, string gateLink, string variant, string user, string reportCode)
        {
            try
            {
                string reportName;
                using (SqlConnection sc = new SqlConnection(connectionString))
                {
                    DataSet report = SqlHelper.ExecuteDataset(sc, CommandType.Text, "select link, name from object_var where code = @code",
                        Utils.ExtSqlCmdTimeout(connectionString), new SqlParameter("@code", reportCode));
                    // An unknown code comes back as a failed result, not as an exception.
                    if (report.Tables[0].Rows.Count == 0)
                    {
                        return new ServerQueryResult(null, false, "Отчет не найден", string.Format("Отчет [{0}] не найден", reportCode));
                    }
                    reportName = report.Tables[0].Rows[0]["name"].ToString();
                    // The variant is saved only when one was passed, and before the settings are
                    // requested, on the connection still open in this block.
                    if (!Misc.IsStringEmpty(variant))
                    {
                        reportData.saveVariant(variant, ReportService.GetUserId(user, sc), report.Tables[0].Rows[0]["link"].ToString(), sc);
                    }
                }
                // Called after the using block, so the lookup connection is already closed; the
                // report is passed on by name, not by code.
                return ReportService.GetReportSettings(connectionString, gateLink, reportName, user);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения настроек отчета [{0}]. {1}", reportCode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения настроек отчета", ex.Message);
            }
        }

        /// <summary>
        /// Группировка отчета reportName: поля настройки группировки link (D - упакованный DataSet с таблицей GroupTable)
        /// </summary>
        public static ServerQueryResult GetGroup(string link, string reportName, string property, string connectionString)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(connectionString))
                {
                    // link must be a whole number, otherwise long.Parse throws and the catch
                    // returns a failure; reportName and property are used only in the log message.
                    DataSet ds = ReportService.AddGroup(sc, new DataSet(), long.Parse(link));
                    return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения группировки отчета [{0}, {1}, {2}]. {3}", reportName, link, property, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения группировки отчета", ex.Message);
            }
        }

        /// <summary>
        /// Вариант настроек отчета link, выбранный пользователем; если не выбран - variant
        /// </summary>
        public static ServerQueryResult GetReportVariant(string connectionString, string link, string variant, string user)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(connectionString))
                {
                    // ExecuteScalar returns null when the query finds no row, meaning the user has
                    // no stored variant.
                    object saved = SqlHelper.ExecuteScalar(sc, CommandType.Text, VARIANT_SQL, Utils.ExtSqlCmdTimeout(connectionString),
                        new SqlParameter("@link", long.Parse(link)), new SqlParameter("@user", ReportService.GetUserId(user, sc)));
                    // Without a stored value the caller's variant is echoed back as a successful
                    // reply.
                    return new ServerQueryResult(Misc.IsStringEmpty(saved) ? variant : saved.ToString(), true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения варианта отчета [{0}]. {1}", link, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения варианта отчета", ex.Message);
            }
        }
    }
}
