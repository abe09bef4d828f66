/*
 * Runs dictionary queries against SQL Server and packages the results for the client.
 * GetDictionaryView builds the command text with BuildGetDictionaryCommand and runs it through
 * DictionaryGetter, which loads every result set into a DataSet. It then appends a "selects" table
 * of message values from GetSelectsTable and compresses the whole set with
 * Misc.SerializeAndCompress. DictionaryGetter never lets an exception escape: it logs and returns
 * null, and GetDictionaryView turns that null into a failed ServerQueryResult. Values spliced into
 * SQL text first pass through EscapeQuotes.
 */
using System;
using System.Linq;
using System.Web;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using System.Data;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Threading;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class DictionaryService
    {
        /// <summary>
        /// Executes commandStr and returns a DataSet with one table per result set, plus the first
        /// result set's schema as "schemaTable" when the reader supplies one. dictCode is used only
        /// in log messages. Returns null on any exception, on a null reader, or when no table was
        /// added.
        /// </summary>
        public static DataSet DictionaryGetter(string connectionStr, string commandStr, string dictCode)
        {

            Logger.Debug(string.Format("Получаем справочник [{0}].  {1}", commandStr, Utils.GetConnParams(connectionStr)));

            DataSet dictData;
            SqlConnection cn = null;
            try
            {
                cn = new SqlConnection(connectionStr);
                cn.Open();
                SqlCommand cmd = new SqlCommand(commandStr, cn);
                cmd.CommandTimeout = Utils.ExtSqlCmdTimeout(connectionStr);

                SqlDataReader reader = cmd.ExecuteReader();
                if (reader == null)
                {
                    Logger.Error(string.Format("Не удалось получить справочник по запросу [{0}]. reader == null   {1}", commandStr, Utils.GetConnParams(connectionStr)));
                    // The finally block still closes the already opened connection on this early
                    // return.
                    return null;
                }
                dictData = new DataSet();

                // The schema is read before the loop because DataTable.Load consumes the reader,
                // so it describes only the first result set.
                DataTable schemaTable = reader.GetSchemaTable();

                DataTable dt;
                // DataTable.Load moves the reader to the next result set after finishing one and
                // closes it when none remain, so looping until IsClosed collects every result set
                // in order.
                do
                {
                    dt = new DataTable();
                    dt.Load(reader);
                    dictData.Tables.Add(dt);
                } while (!reader.IsClosed);

                // This closes the connection on the normal path; the finally block covers the
                // exception paths.
                cn.Close();
                if (schemaTable != null)
                {
                    // The fixed name lets consumers find the schema by name; it is added after all
                    // data tables.
                    schemaTable.TableName = "schemaTable";
                    dictData.Tables.Add(schemaTable);
                }
            }
            catch (ThreadAbortException e)
            {
                Logger.Error(string.Format("ThreadAbortException при получении справочника [{0}]. {1}", dictCode, Utils.GetConnParams(connectionStr)), e);
                    
                // ResetAbort cancels the pending abort so the method can return null; otherwise
                // the abort would be raised again at the end of this catch block.
                Thread.ResetAbort();
                return null;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка получения справочника [{0}]. {1}", dictCode, Utils.GetConnParams(connectionStr)), e);
                return null;
            }
            finally
            {
                // Only reached with an open connection when a failure happened after Open.
                if (cn != null && cn.State == ConnectionState.Open)
                    cn.Close();
            }


            // An empty DataSet is reported as null, the same result as a failure.
            if (dictData.Tables.Count == 0)
            {
                Logger.Debug(string.Format("Справочник {0} получен но пуст. {1}", dictCode, Utils.GetConnParams(connectionStr)));
                return null;
            }
            else
                Logger.Debug(string.Format("Справочник {0} получен. {1}", dictCode, Utils.GetConnParams(connectionStr)));
            
            return dictData;
        }

        /// <summary>
        /// Получить таблицу с доступными выборками.
        /// </summary>
        private static DataTable GetSelectsTable(string connectionString, string objectCode)
        {
            // Each code becomes one row, in this order; its value is looked up for the given
            // object through get_val_1.
            string[] selectCodes = new string[] {   "MSG_SEL_NONE", 
                                                    "MSG_SEL_ONE", 
                                                    "MSG_SEL_SOME", 
                                                    "MSG_SEL_ALL"};
            DataTable table = new DataTable("selects");
            table.Columns.Add("code", typeof(string));
            table.Columns.Add("value", typeof(string));

            foreach (string code in selectCodes)
            {
                // The row is added before the lookup, so a failed lookup leaves the row in place
                // with a DBNull value. The table therefore always has four rows.
                DataRow row = table.Rows.Add(new object[2]);
                try
                {
                    row["code"] = code;
                    DataSet dsValue = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("execute get_val_1 '{0}', '{1}',null ", EscapeQuotes(objectCode), code), Utils.ExtSqlCmdTimeout(connectionString));
                    // Only the value column of the first row of the first result is used; an empty
                    // result throws and is logged by the catch below.
                    row["value"] = dsValue.Tables[0].Rows[0]["value"];
                }
                catch (Exception e)
                {
                    Logger.Error(string.Format("Ошибка выборки {0} из {1}.  {2}", code, objectCode, Utils.GetConnParams(connectionString)), e);
                }
            }

            return table;
        }

        /// <summary>
        /// Получить данные представления
        /// </summary>
        /// <param name="connectionString"> Строка подключения к БД.</param>
        public static ServerQueryResult GetDictionaryView(string connectionString, string dictionaryCode, string sFields, string sFrom, string sWhere, string refDocCode)
        {
            try
            {
                // On success the result carries the compressed bytes of the whole set: the
                // dictionary tables, then schemaTable, then selects.
                string sql = BuildGetDictionaryCommand(dictionaryCode, sFields, sFrom, sWhere, refDocCode);

                // Делаем запрос на получение списка
                DataSet dsDictionaryList = DictionaryService.DictionaryGetter(connectionString, sql, dictionaryCode);
                sql = null;
                // Null here covers both query errors and empty results; the details exist only in
                // DictionaryGetter's log.
                if (dsDictionaryList == null)
                {
                    return new ServerQueryResult(null, false, "", string.Format("Справочник {0} не получен", dictionaryCode));
                }
                DataTable dt = GetSelectsTable(connectionString, dictionaryCode);
                if (dt != null)
                {
                    dsDictionaryList.Tables.Add(dt);
                }

                // Компрессия данных.
                byte[] compressedData = Misc.SerializeAndCompress(dsDictionaryList);
                return new ServerQueryResult(compressedData);
            }
            catch (Exception e)
            {
                // Only the codes and connection parameters are logged; the exception message
                // reaches the caller through the result.
                Logger.Error(string.Format("Ошибка получения справочника [{0},{1}]. {2}", dictionaryCode,refDocCode,Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Получить запрос по данным словаря
        /// </summary>
        /// <param name="dictionaryCode"></param>
        /// <param name="sFields"></param>
        /// <param name="sFrom"></param>
        /// <param name="sWhere"></param>
        /// <param name="refDocCode"></param>
        /// <returns></returns>
        public static string BuildGetDictionaryCommand(string dictionaryCode, string sFields, string sFrom, string sWhere, string refDocCode)
        {
            // строим запрос клиента
            string sql;
            
            // A few codes map to fixed commands that return at once and ignore sFields, sFrom,
            // sWhere and refDocCode. Every other code goes through the LIST procedure and gets the
            // optional parameters appended below.
            switch (dictionaryCode)
            {
                case "28n_baccount":
                    sql = "select_dict_baccount 0,0,'','','','','exists(select 1 from t_acc_dict where object=(select dbo.obj_id(''REFERENCE_ACC_SORT'')) and account=a.link and account_dict in ((select link from s_account where object=(select dbo.obj_id(''DICTIONARY_ACCOUNT_SORT'')) and account=''INCOME_ACCOUNT_REG''),(select link from s_account where object=(select dbo.obj_id(''DICTIONARY_ACCOUNT_SORT'')) and account=''INCOME_EXPEND_ACC'')))'";
                    return sql;
                case "28n_ate":
                    sql = "SELECT_DICT_ATE 0, 0, NULL, '', '', '', '', ''";
                    return sql;
				case "28n_imns":
					sql = "SELECT_DICT_CORR 0, 0, NULL, '', 'csono=ISNULL((SELECT TOP 1 convert(varchar(4),ltrim(value)) FROM s_corr_app WHERE link_up=c.link AND object=(select.dbo.obj_id(''COLUMN_DICT_IMNS_SONO''))),''0000'')', '', '', '', '''IMNS'''";
					return sql;
                case "DICTIONARY_SETTINGS_LOGICAL"://словарь автопроводок
                    sql = "SELECT NULL AS CHECKED, CODE, dbo.OBJ_NAME(LINK) AS NAME FROM dbo.OBJ_CLASS_ID_M('AUTO_OPERATOR_CLASS')";
                    return sql;
                case "DICTIONARY_FMTQUERY"://словарь запросов для доп. информации
                    sql = "declare @objCode int select @objCode = dbo.obj_id('SQUERY_USER') select NULL AS CHECKED, NAME, CODE from object_var where object = @objCode and code like 'SYS_%' order by name";
                    return sql;
                    
                default:
                    // Используем стандартная процедуру LIST.
                    sql = string.Format("exec LIST @cObjCode = '{0}'", EscapeQuotes(dictionaryCode));
                    // Leaves the switch so the optional parameters are appended to the LIST call.
                    break;
            }
            #region добавляем необходимые атрибуты
            // - cFields                    - [optional | default='Null']  \колонки
            if (!Misc.IsStringEmpty(sFields))
                sql += string.Format(", @cFields='{0}'", EscapeQuotes(sFields));
            // - cFrom                      - [optional | default='Null']  \таблицы для выборки
            if (!Misc.IsStringEmpty(sFrom))
                sql += string.Format(", @cFrom='{0}'", EscapeQuotes(sFrom));
            // - cWhere                     - [optional | default='Null']  \условие фильтра
            if (!Misc.IsStringEmpty(sWhere))
            {
                // The filter is not passed inline. It is stored in SYS_VALUES under a fresh GUID
                // with CODE '@cWhere', that insert is put in front of the command, and LIST
                // receives only the GUID as @PRID. For example, code X with fields F and filter
                // a=1 becomes: insert ... VALUES('<guid>','@cWhere','a=1') exec LIST @cObjCode =
                // 'X', @cFields='F', @PRID='<guid>'.
                string guid = System.Guid.NewGuid().ToString();
                sql = string.Format("insert dbo.[SYS_VALUES] ([RID],[CODE],[VARCHAR]) VALUES('{0}','@cWhere','{1}')\r\n {2}", guid, EscapeQuotes(sWhere), sql);
                sql += string.Format(", @PRID='{0}'", guid);
            }
            // - @cDocCode                  - [optional | default='']      \код документа для создания объекта
            if (!Misc.IsStringEmpty(refDocCode))
                sql += string.Format(", @cDocCode='{0}'", EscapeQuotes(refDocCode));
            #endregion
            // @cDocCode, when present, comes after @PRID, and all named parameters stay after the
            // exec.
            return sql;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a T-SQL string literal; for example it's
        /// becomes it''s. Null stays null, which string.Format renders as empty text.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
