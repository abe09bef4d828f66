/*
 * Static helpers that run account-state and document-info queries against SQL Server and return
 * the resulting DataSet, or generated HTML, serialized and compressed inside a ServerQueryResult.
 * Several methods build one multi-statement batch: they insert correspondence rows into
 * Sys_Control_Corr_Acc under a fresh GUID, run a stored procedure that reads rows by that GUID,
 * then delete them in the same batch. Numbers are checked by SqlNumber and text has its quotes
 * doubled by SqlText before being spliced into SQL, while GetBrLboTable uses SqlParameter objects
 * instead. Each public method catches exceptions, logs them with connection details and returns a
 * failure result carrying the exception message.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.ApplicationBlocks.Data;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SqlClient;
using System.Web.UI;
using System.Data.SqlTypes;
using System.Globalization;
using VALSANO.Web.SmartBudget.KSPrimary;



namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Holds no state; every member is static, so calls are independent apart from the shared
    /// database rows keyed by each call's GUID.
    /// </summary>
    public class StateService
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null is returned unchanged.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns text that can be spliced into SQL as a number: the word null in any case is
        /// passed as the SQL keyword, otherwise the value must parse as an invariant-culture
        /// decimal with optional sign, point and surrounding spaces. " -12.5 " yields "-12.5";
        /// "1,000" or "1e3" fail because thousands separators and exponents are not allowed.
        /// </summary>
        private static string SqlNumber(string value)
        {
            if (value != null && value.Trim().Equals("null", StringComparison.InvariantCultureIgnoreCase))
            {
                return "null";
            }
            decimal number;
            // A null value fails TryParse and so reaches the exception.
            if (!decimal.TryParse(value,
                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out number))
            {
                throw new ArgumentException(string.Format("Недопустимое числовое значение: {0}", value));
            }
            // The trimmed original text is returned rather than the parsed decimal, so the digits
            // sent to SQL are exactly those the caller gave.
            return value.Trim();
        }

        public static ServerQueryResult GetUserInfo(string connectionString)
        {
            try
            {
                DataSet ds =
                        SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                        "select * from corr_user_data()",
                        Utils.ExtSqlCmdTimeout(connectionString));

                // Clean list from duplicates
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Sorting by caccount puts duplicates next to each other, so comparing each
                    // row with the previous account is enough to find them; the first row of each
                    // account in this order is kept.
                    DataRow[] rows = ds.Tables[0].Select("", "caccount ASC");
                    string curAcc = null;
                    for (int i = 0; i < rows.Length; i++)
                    {
                        string caccount = rows[i]["caccount"].ToString();
                        if (caccount == curAcc)
                        {
                            rows[i].Delete();
                            // AcceptChanges removes the deleted row from the table at once; curAcc
                            // is still set from the deleted row, so a third duplicate is also
                            // caught.
                            ds.AcceptChanges();
                        }
                        curAcc = caccount;
                    }
                }
                DataSet newDs = new DataSet();
                DataTable dt = ds.Tables[0];
                dt.TableName = "first";
                // A DataTable can belong to only one DataSet, so it is removed from the query's
                // set before being added to newDs.
                ds.Tables.RemoveAt(0);
                newDs.Tables.Add(dt);

                // The second table, named second, comes from DOCS_INFO called with no parameters,
                // alongside the deduplicated user data named first.
                ds =
                        SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                        "exec [DOCS_INFO]",
                        Utils.ExtSqlCmdTimeout(connectionString));
                dt = ds.Tables[0];
                dt.TableName = "second";
                ds.Tables.RemoveAt(0);
                newDs.Tables.Add(dt);

                return new ServerQueryResult(Misc.SerializeAndCompress(newDs), true);
            }
            catch (Exception exc)
            {
                Logger.Error(string.Format("Ошибка получения информации по счету пользователя. {0}",
                    Utils.GetConnParams(connectionString)), exc);
                // Failures give a null payload and false, with the exception message as the last
                // argument.
                return new ServerQueryResult(null, false, "", exc.Message);
            }
        }

        public static ServerQueryResult GetSumMoving(string connectionString, string link,
            string[] bk, string[][] data, string dateStr)
        {
            try
            {
                // The GUID ties this call's inserted rows to the procedure run and the final
                // delete, so concurrent calls do not see each other's rows.
                string rid = Guid.NewGuid().ToString();
                StringBuilder query = new StringBuilder("");

                // Build additional ctrl list
                for (int i = 0; i < data.Length; i++)
                {
                    // Each data row must have at least three entries: account, baccount and corr.
                    query.AppendFormat("INSERT [dbo].[Sys_Control_Corr_Acc](RID,account,baccount,corr) select '{0}', {1}, {2}, {3}\r\n",
                        rid, SqlNumber(data[i][0]), SqlNumber(data[i][1]), SqlNumber(data[i][2]));
                }
                
                // Check for empty bk values
                for (int i = 0; i < bk.Length; i++)
                {
                    // bk needs at least seven entries; empty or null ones become 0 in the caller's
                    // own array, matching the IsNull(..., 0) defaults in the filter below.
                    if (Misc.IsStringEmpty(bk[i]) || bk[i].Equals("null", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bk[i] = "0";
                    }
                }

                // AccStateMove
                query.AppendFormat("EXECUTE [dbo].[AccStateMove]  @RID = '{0}',@nLink = {1}", rid, SqlNumber(link));
                // The filter is passed as a quoted string, e.g. bk {5, "", 2, 0, 0, 0, 1} gives
                // IsNull([dep], 0) = 5 AND IsNull([div], 0) = 0 AND ... AND IsNull([lcl], 0) = 1.
                query.AppendFormat(", @cWhere = 'IsNull([dep], 0) = {0} AND IsNull([div], 0) = {1}", SqlNumber(bk[0]), SqlNumber(bk[1]));
                query.AppendFormat(" AND IsNull([tgt], 0) = {0} AND IsNull([exp], 0) = {1}", SqlNumber(bk[2]), SqlNumber(bk[3]));
                query.AppendFormat(" AND IsNull([item], 0) ={0} AND IsNull([add_bk], 0) = {1} AND IsNull([lcl], 0) = {2}'", SqlNumber(bk[4]), SqlNumber(bk[5]), SqlNumber(bk[6]));

                // With no date the @cEndDate argument is left out entirely, so the procedure uses
                // its own default.
                if (Misc.IsStringEmpty(dateStr))
                {
                    query.Append("\r\n");
                }
                else
                {
                    query.AppendFormat(", @cEndDate = '{0}'\r\n", SqlText(dateStr));
                }

                // The cleanup delete runs in the same batch right after the procedure, using the
                // same GUID.
                query.AppendFormat("DELETE FROM [dbo].[Sys_Control_Corr_Acc] WHERE [rid] ='{0}'\r\n", rid);

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    query.ToString(),
                    Utils.ExtSqlCmdTimeout(connectionString));

                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception exc)
            {
                Logger.Error(string.Format("Ошибка получения движения по суммам. {0}",
                    Utils.GetConnParams(connectionString)), exc);
                return new ServerQueryResult(null, false, "", exc.Message);
            }
        }

        public static ServerQueryResult GetAdditionalInfoData(string connectionString, string mode, string par)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    String.Format("exec [DOCS_INFO] @cModeCode = '{0}', @cParam1 = '{1}'", SqlText(mode), SqlText(par)),
                    Utils.ExtSqlCmdTimeout(connectionString));

                HTMLReportData report = HTMLReport.GetHtmlCode(ds, connectionString);
                return new ServerQueryResult(Misc.SerializeAndCompress(report.HTMLCode), true);
            }
            catch (System.Exception exc)
            {
                Logger.Error(string.Format("Ошибка получения дополнительных данных [{0}, {1}] {2}", mode, par,
                    Utils.GetConnParams(connectionString)), exc);
                return new ServerQueryResult(null, false, "", exc.Message);
            }
        }
        
        /// <summary>
        /// Like GetSumMoving, vals rows need three entries; isState chooses between AccStateShow
        /// with the given link and AccStateBOEx with a link read from Object_Var.
        /// </summary>
        public static ServerQueryResult EvaluateState(string connectionString, string link, string[][] vals, string dateStr, bool isState)
        {
            try
            {
                StringBuilder query = new StringBuilder("");

                string rid = Guid.NewGuid().ToString();

                if (vals.Length > 0)
                {
                    for (int i = 0; i < vals.Length; i++)
                    {
                        string acc = vals[i][0];
                        string b_corr = vals[i][1];
                        string d_corr = vals[i][2];

                        query.AppendFormat("INSERT [dbo].[Sys_Control_Corr_Acc](RID,account,baccount,corr) select '{0}', {1}, {2}, {3}\r\n",
                            rid, SqlNumber(acc), SqlNumber(b_corr), SqlNumber(d_corr));
                    }
                }

                // AccStateShow
                if (isState)
                {
                    query.AppendFormat("EXECUTE [dbo].[AccStateShow] @nLink = {0}, @cEndDate = '{1}', @RID = '{2}'\r\n", SqlNumber(link), SqlText(dateStr), rid);
                }
                else
                {
                    // In this branch the link argument is not used: the batch looks up the
                    // DOCUMENTS_EXEC_BO link itself and passes it to AccStateBOEx.
                    query.AppendFormat("declare @link int \r\nSELECT @link = ov.[link] FROM [dbo].[Object_Var] ov WHERE ov.[object] = dbo.obj_id('DOCUMENTS_ACCSTATE') AND ov.[code] = 'DOCUMENTS_EXEC_BO'\r\n EXECUTE [dbo].[AccStateBOEx] @RID = '{0}',@nLink = @link, @cEndDate = '{1}' \r\n", rid, SqlText(dateStr));
                }
                query.AppendFormat("DELETE FROM [dbo].[Sys_Control_Corr_Acc] WHERE [rid] ='{0}'\r\n", rid);

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    query.ToString(),
                    Utils.ExtSqlCmdTimeout(connectionString));

                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception exc)
            {
                Logger.Error(string.Format("Ошибка вычисления состояния счета [{0}, {1}] {2}", dateStr, isState,
                    Utils.GetConnParams(connectionString)), exc);
                return new ServerQueryResult(null, false, "", exc.Message);
            }
        }

        /// <summary>
        /// Runs the procedure with only a link, without a date or GUID rows; for the non-state case
        /// it also returns the Object_Var link in the result.
        /// </summary>
        public static ServerQueryResult GetStateBoSchema(string connectionString, bool isState, string link)
        {
            try
            {
                string query;
                string execBoLink = "";
                if (isState)
                {
                    query = string.Format("EXECUTE [dbo].[AccStateShow] @nLink = {0}", SqlNumber(link));
                }
                else
                {
                    // This lookup runs as a separate command before the procedure, and execBoLink
                    // stays empty when no row is found.
                    query = "SELECT ov.[link] FROM [dbo].[Object_Var] ov WHERE ov.[object] = dbo.obj_id('DOCUMENTS_ACCSTATE') AND ov.[code] = 'DOCUMENTS_EXEC_BO'";
                    DataSet t = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, Utils.ExtSqlCmdTimeout(connectionString));
                    if (t != null && t.Tables.Count > 0 && t.Tables[0].Rows.Count > 0)
                        execBoLink = t.Tables[0].Rows[0][0].ToString();
                    // Unlike EvaluateState, AccStateBOEx here receives the caller's link, not the
                    // looked-up one.
                    query = string.Format("EXECUTE [dbo].[AccStateBOEx] @nLink = {0}", SqlNumber(link));
                }
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, Utils.ExtSqlCmdTimeout(connectionString));

                // execBoLink goes in the same argument position that failure results use for the
                // error message.
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true, "", execBoLink);
            }
            catch (Exception exc)
            {
                Logger.Error(string.Format("Ошибка GetStateBoSchema. {0}", 
                    Utils.GetConnParams(connectionString)), exc);
                return new ServerQueryResult(null, false, "", exc.Message);
            }
        }

        /// <summary>
        /// Таблица бюджетных росписей и лимитов (БР/ЛБО) для строк документа: значения полей fields в строках values,
        /// на дату dateStr за период period
        /// </summary>
        public static ServerQueryResult GetBrLboTable(string connectionString, string docLink, string docCode, string[] fields,
            string[][] values, string dateStr, string period)
        {
            try
            {
                // The temporary table holds one row per (row index, field) pair and lives for the
                // batch's session, so the procedure can read it by name.
                StringBuilder query = new StringBuilder("create table #BR_LBO_VALUES(row int, field varchar(100), value varchar(255))\r\n");
                var parameters = new System.Collections.Generic.List<SqlParameter>();
                // Fields form the outer loop, so inserts run field by field; each values[i] must
                // have at least fields.Length entries. For 2 fields and 3 rows this adds 6 inserts
                // and 2 + 6 + 4 = 12 parameters.
                for (int j = 0; j < fields.Length; j++)
                {
                    parameters.Add(new SqlParameter("@f" + j, fields[j]));
                    for (int i = 0; i < values.Length; i++)
                    {
                        query.AppendFormat("insert #BR_LBO_VALUES(row, field, value) values({0}, @f{1}, @v{0}_{1})\r\n", i, j);
                        // Value parameters are named @v{row}_{field}, so @v2_1 is row 2 of field
                        // 1; null values are sent as DBNull.
                        parameters.Add(new SqlParameter(string.Format("@v{0}_{1}", i, j), (object)values[i][j] ?? DBNull.Value));
                    }
                }
                query.Append("exec [dbo].[BR_LBO_TABLE] @nLink = @link, @cObjCode = @code, @cDate = @date, @cPeriod = @period, @cTable = '#BR_LBO_VALUES'");
                // docLink must be a whole number; otherwise long.Parse throws and the catch block
                // reports the failure.
                parameters.Add(new SqlParameter("@link", long.Parse(docLink)));
                parameters.Add(new SqlParameter("@code", docCode));
                parameters.Add(new SqlParameter("@date", (object)dateStr ?? DBNull.Value));
                parameters.Add(new SqlParameter("@period", (object)period ?? DBNull.Value));

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query.ToString(),
                    Utils.ExtSqlCmdTimeout(connectionString), parameters.ToArray());
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception exc)
            {
                Logger.Error(string.Format("Ошибка получения таблицы БР/ЛБО [{0}, {1}] {2}", docCode, docLink,
                    Utils.GetConnParams(connectionString)), exc);
                // Unlike the other methods, this failure result also carries a fixed user-facing
                // text before the exception message.
                return new ServerQueryResult(null, false, "Ошибка получения таблицы БР/ЛБО", exc.Message);
            }
        }

    }
}
