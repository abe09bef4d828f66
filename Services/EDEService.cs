/*
 * Backs electronic document intake and the 28Н selections with static methods. Each method opens
 * SQL Server work from the given connection string through SqlHelper, runs SQL text or stored
 * procedures, and returns a ServerQueryResult that carries either a serialized, compressed payload
 * or an error text, logging failures along with the connection parameters. Several methods rely on
 * # temp tables, so the SQL that creates or fills them must run on the same open connection before
 * the procedure that reads them. The 28Н methods reset, read and fill object_var and
 * object_var_records rows for the login taken from the connection string. A SOAP extension buffers
 * the request and response streams and logs any exception raised by a web method.
 */
using Microsoft.ApplicationBlocks.Data;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.IO;
using System.Text;

using System.Data.SqlTypes;
using System.Web.Services.Protocols;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Stateless holder of static methods. Every method reports failure through ServerQueryResult
    /// instead of throwing, except that EDESaveDocuments catches only SqlException.
    /// </summary>
    public sealed class EDEService
    {
        /// <summary>
        /// Выгрузка файла(ов)
        /// </summary>
        /// <param name="connectionString">Строка подключения к бд</param>
        /// <param name="docCode">Код документа</param>
        /// <param name="stringLinks">Комма-сепарированный список линков</param>
        /// <returns></returns>
        public static ServerQueryResult GetFilesData(string connectionString, string docCode, string stringLinks)
        {
            // Declared outside the try block so that the catch block can close the connection if
            // it is still open.
            SqlConnection sqlConn = null;

            try
            {
                // The links are not trimmed or checked here. An empty string yields one empty
                // element, and a null stringLinks throws inside the try block, so it ends in the
                // catch result.
                String[] filelinks = stringLinks.Split(',');

                // создание tmp таблицы
                string sqlCreateTmp = DocumentService.PrepareTempTableSql("#eodlinks", "link int", filelinks);

                // A single connection is used for both commands because the temp table created
                // below exists only in this connection's session.
                sqlConn = new SqlConnection(connectionString);

                // The timeout is taken from the connection string once and reused for both
                // commands.
                int cmdTimeout = Utils.ExtSqlCmdTimeout(connectionString);

                // Соединение должно оставаться открытым, чтобы временная таблица была доступна хранимке
                sqlConn.Open();

                // Выполняем создание временной таблицы
                SqlHelper.ExecuteNonQuery(sqlConn, CommandType.Text, sqlCreateTmp, cmdTimeout);

                // параметры хранимки
                SqlParameter[] parameters = new SqlParameter[4];

                // The procedure receives the document code and the temp table name, and reads the
                // file links from the table created above on this connection.
                parameters[0] = new SqlParameter("@cDocCode", SqlDbType.VarChar, 30);
                parameters[0].Direction = ParameterDirection.Input;
                parameters[0].Value = docCode;

                parameters[1] = new SqlParameter("@cTable", SqlDbType.VarChar, 100);
                parameters[1].Direction = ParameterDirection.Input;
                // Must match the table name passed to PrepareTempTableSql, or the procedure looks
                // for a table that does not exist in this session.
                parameters[1].Value = "#eodlinks";

                // Output file name of at most 12 characters. It is used only when the result table
                // has no filename column.
                parameters[2] = new SqlParameter("@filename", SqlDbType.VarChar, 12);
                parameters[2].Direction = ParameterDirection.Output;

                // Параметр для хранения результата выполнения хранимки
                parameters[3] = new SqlParameter("@return", SqlDbType.Int);
                // Captures the procedure's RETURN status. It is read only after ExecuteDataset has
                // consumed the results.
                parameters[3].Direction = ParameterDirection.ReturnValue;

                // Выполнить результат хранимки
                DataSet data = SqlHelper.ExecuteDataset(sqlConn, CommandType.StoredProcedure, "web_eod_form_text", cmdTimeout, parameters);
                // After this call the temp table is no longer needed. Everything below works only
                // on the DataSet and on the parameter values.
                sqlConn.Close();

                // Вернули 1
                int returnCode = int.Parse(parameters[3].Value.ToString());
                // Code 1 means the first cell of the first result table holds the error text. For
                // example, a procedure that returns 1 and selects one message row sends that
                // message back as both texts of the result.
                if (returnCode == 1)
                {
                    string errMsg = data.Tables[0].Rows[0][0].ToString();
                    Logger.Error(string.Format("Ошибка электронного приема: {0}.  {1}", errMsg, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, errMsg, errMsg);
                }

                DataTable dtFile = null;
                // Picks the first result table that has a "text" column and skips any other tables
                // the procedure returns.
                foreach (DataTable sqlTable in data.Tables)
                {
                    if (sqlTable.Columns.IndexOf("text") >= 0)
                    {
                        dtFile = sqlTable;
                        break;
                    }
                }

                // Не нашли таблицу с данными
                if (dtFile == null)
                {
                    Logger.Error(string.Format("Не найдена таблица с данными. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "", "Не найдена таблица с данными.");
                }

                // Пустой набор данных
                if (dtFile.Rows.Count == 0)
                {
                    Logger.Error(string.Format("Таблица с данными не содержит ни одного файла. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "", "Таблица с данными не содержит ни одного файла.");
                }

                // Текст первого файла
                string text = dtFile.Rows[0]["text"].ToString();

                int resultCode;

                // Хранимка вернула ненулевой код - текст содержит сообщение об ошибке
                if (parameters[2].Value != null && int.TryParse(parameters[3].Value.ToString(), out resultCode) && resultCode > 0)
                {
                    Logger.Error(string.Format("{0}. {1}", text, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, text, text);
                }

                // Создаем таблицу со списком файлов
                DataTable dt = new DataTable("FILES");
                // Columns added without a type default to string. Both file name and file text
                // travel as strings.
                dt.Columns.Add("filename");
                dt.Columns.Add("text");

                // Таблица единичного документа - НЕ содержит имя файла
                if (dtFile.Columns.IndexOf("filename") < 0)
                {
                    // Имя единичного файла не задано
                    if (Misc.IsStringEmpty(parameters[2].Value))
                    {
                        // In the single-document case the name can come only from the output
                        // parameter, so without it no usable file can be built.
                        Logger.Error(string.Format("Не указано имя единичного файла. {0}", Utils.GetConnParams(connectionString)));
                        return new ServerQueryResult(null, false, "", "Не указано имя единичного файла.");
                    }

                    //Добавляем имя файла	
                    DataRow newDataRow = dt.NewRow();
                    // One row only: the name comes from the output parameter and the text from the
                    // first result row. Any further rows in dtFile are ignored in this branch.
                    newDataRow["filename"] = parameters[2].Value.ToString();
                    //Добавляем текст файла
                    newDataRow["text"] = text;
                    dt.Rows.Add(newDataRow);
                }
                // Таблица множества файлов
                else
                {
                    // Обработать результат хранимки
                    foreach (DataRow dr in dtFile.Rows)
                    {
                        //Добавляем имя файла
                        DataRow newRow = dt.NewRow();
                        // Every result row becomes one file. A DBNull in either column becomes an
                        // empty string through ToString.
                        newRow["filename"] = dr["filename"].ToString();
                        //Добавляем текст файла
                        newRow["text"] = dr["text"].ToString();
                        dt.Rows.Add(newRow);
                    }
                }

                // Marks the built rows as Unchanged instead of Added before the table is
                // serialized.
                dt.AcceptChanges();

                // Таблица со списком файлов
                return new ServerQueryResult(Misc.SerializeAndCompress(dt), true);
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log. The caller receives just ex.Message.
                Logger.Error(string.Format("Ошибка выгрузки файлов. {0}", Utils.GetConnParams(connectionString)), ex);

                // Закрыть соединение
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                    sqlConn.Close();

                // The error path of every other method in this class returns the same shape: no
                // data, a failure flag, an empty first text and the exception message.
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Получить список документов электронного приема
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <param name="data">Архивированный атрибут SQL который меняет содержимое временных таблиц согласно настройкам справочника объектов</param>
        /// <param name="objectCode">Код объекта электронного приема</param>
        /// <returns></returns>
        public static ServerQueryResult EDEGetDocumentList(string connectionString, byte[] data, string objectCode)
        {
            // Declared outside try so the finally block can close it on any path.
            SqlConnection sqlConn = null;
            try
            {
                sqlConn = new SqlConnection(connectionString);
                // @ObjCode selects the intake object whose settings drive the SIMPLEEOD procedure.
                SqlParameter pObjCodeParam = new SqlParameter("@ObjCode", SqlDbType.VarChar, 30);
                pObjCodeParam.Value = objectCode;

                SqlParameter pIsShowListParam = new SqlParameter("@isShowList", SqlDbType.TinyInt);
                // With 1 the procedure returns the document list and its column captions.
                // EDESaveDocuments calls the same procedure with 0.
                pIsShowListParam.Value = "1";

                // Receives a '&'-separated string: the table name first, then the column captions.
                SqlParameter pTextParam = new SqlParameter("@Text", SqlDbType.VarChar, 8000);
                pTextParam.Direction = ParameterDirection.Output;

                // The caller's packed SQL prepares the temp tables. It has to run on this
                // connection before SIMPLEEOD so the procedure can see them.
                string sql = Misc.UnPackData<string>(data);
                data = null;

                // Соединение
                sqlConn.Open();

                // Выпонить настройку запроса
                SqlHelper.ExecuteNonQuery(sqlConn, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(connectionString));
                // Clearing the references lets the unpacked text and the byte buffer be collected
                // while the procedure runs.
                sql = null;

                // получить колонки для сетки
                DataSet listData = SqlHelper.ExecuteDataset(sqlConn, CommandType.StoredProcedure, "SIMPLEEOD",
                    Utils.ExtSqlCmdTimeout(connectionString), pObjCodeParam, pIsShowListParam, pTextParam);

                // Закрыть соединение
                sqlConn.Close();

                // Example: "DOCS&Date&Sum" yields columns {"DOCS","Date","Sum"}. A null output
                // value throws here and ends in the catch result.
                string[] columns = pTextParam.Value.ToString().Split('&');

                // The first element names the table. Column 0 is never renamed, because the loop
                // below starts at 1.
                listData.Tables[0].TableName = columns[0];

                // Имена колнок
                for (int i = 1, cnt = columns.Length - 1 < listData.Tables[0].Columns.Count ? columns.Length : listData.Tables[0].Columns.Count; i < cnt; i++)
                {
                    // The loop bound is columns.Length when there are fewer names than table
                    // columns (names minus one is less than the column count), and the column
                    // count otherwise. With 3 names and 5 columns, columns 1–2 are renamed. With 7
                    // names and 5 columns, columns 1–4 are renamed and the extra names are
                    // ignored.
                    listData.Tables[0].Columns[i].ColumnName = columns[i];
                }

                // The whole DataSet is returned, with the renamed first table and any other tables
                // the procedure produced.
                return new ServerQueryResult(Misc.SerializeAndCompress(listData), true);

            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при получении списка документов для электронного приема. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            finally
            {
                // Runs on the success, error and exception paths, and closes the connection only
                // if an earlier step left it open.
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                    sqlConn.Close();
            }
        }

        /// <summary>
        /// Выполнить процедуру сохранения документа электронного приема
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <param name="data">Архивированный атрибут SQL который переносит отмеченные документы во временную таблицу
        /// и меняет содержимое временных таблиц согласно настройкам справочника объектов</param>
        /// <param name="objectCode">Код объекта электронного приема</param>
        /// <returns></returns>
        public static ServerQueryResult EDESaveDocuments(string connectionString, byte[] data, string objectCode)
        {
            // @isShowList = 0 switches SIMPLEEOD to saving. @TableLinks names the temp table that
            // the caller's SQL is expected to fill with the marked documents.
            string saveSql = "exec SIMPLEEOD @ObjCode = @ObjCode, @isShowList = 0, @TableLinks = '#smartedelinks'";

            // The fixed save command is logged before execution. The caller's SQL is not logged.
            Logger.Debug(string.Format("Электронный прием документов: сохранение документов {0} [{1}]", saveSql, Utils.GetConnParams(connectionString)));

            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectionString);

                int cmdTimeout = Utils.ExtSqlCmdTimeout(connectionString);
                // Unpacked before the connection opens, so a broken payload fails without any
                // database work.
                string sql = Misc.UnPackData<string>(data);
                data = null;

                // Выполнить sql, перенести записи во временные таблицы
                connection.Open();

                // Настроить ey_load
                SqlHelper.ExecuteNonQuery(connection, CommandType.Text, sql, cmdTimeout);
                // The caller's SQL must already have filled #smartedelinks on this same
                // connection, because the save command below reads it.
                sql = null;

                // Выполнить прием документов
                SqlParameter pObjCodeParam = new SqlParameter("@ObjCode", (object)objectCode ?? string.Empty);
                // A null objectCode is sent as an empty string rather than DBNull.
                DataSet ds = SqlHelper.ExecuteDataset(connection, CommandType.Text, saveSql, cmdTimeout, pObjCodeParam);

                // Закрыть соединение
                connection.Close();

                // An empty DataSet means no protocol can be built, so the method stops with an
                // error.
                if (ds.Tables.Count < 1)
                {
                    Logger.Error(string.Format("Датасет возвращенный хранимкой электронного приема не содержит таблиц. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "", "Датасет возвращенный хранимкой электронного приема не содержит таблиц");
                }

                // Turns the procedure's tables into protocol HTML and a control code, which are
                // read through HTMLCode and Result.
                HTMLReportData dataResult = HTMLReport.GetHtmlCode(ds, connectionString);
                ds = null;

                if (Misc.IsStringEmpty(dataResult.HTMLCode))
                {
                    Logger.Error(string.Format("Ни удалось найти протокол приема. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "", "Ни удалось найти протокол приема");
                }

                // Any code up to 2, including 0 or a negative value, counts as accepted. For
                // example, 3 fails, but the protocol HTML is still returned so it can be shown.
                int controlCode = dataResult.Result;
                // Документы принять
                // Придерживаемся условия что код контроля 1 и 2 проходит прием
                if (controlCode <= 2)
                    return new ServerQueryResult(Misc.SerializeAndCompress(dataResult.HTMLCode), true);
                else
                    return new ServerQueryResult(Misc.SerializeAndCompress(dataResult.HTMLCode), false, "Ошибка прохождения контроля.", string.Format("Ошибка приема документа(ов). ControlCode = {0}", controlCode));
            }
            catch (SqlException ex)
            {
                // Only SqlException is handled here. Any other exception, such as a failure to
                // unpack the data, propagates to the caller after the finally block closes the
                // connection.
                Logger.Error(string.Format("Ошибка при сохранении документов, электронный прием. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            finally
            {
                // Closes the connection if an exception left it open after Open.
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }
        }

        /// <summary>
        /// Получить замены для протоколов эл.приема
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <param name="nastrCode">Код настройки справочника из группы протоколов</param>
        /// <returns></returns>
        public static ServerQueryResult GetReplaceSetting(string connectionString, string nastrCode)
        {
            try
            {
                // A null code is sent as an empty string. The setting name passed to get_val is
                // fixed.
                SqlParameter pNastrCodeParam = new SqlParameter("@nastrCode", (object)nastrCode ?? string.Empty);
                // ExecuteScalar returns only the first column of the first row of the result.
                object s = SqlHelper.ExecuteScalar(connectionString, CommandType.Text, "select dbo.get_val(@nastrCode,'NASTR_CHAR_TRANSLATE',0)",
                    Utils.ExtSqlCmdTimeout(connectionString), pNastrCodeParam);

                string setting = "";
                // Both a SQL NULL (DBNull) and the absence of a row (null) give an empty setting
                // instead of a failure.
                if (s != DBNull.Value && s != null)
                    setting = s.ToString();

                // On success the payload is the plain setting string, not compressed data.
                return new ServerQueryResult(setting, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения настройки замены. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Удаление созданных отборов по 28Н
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <returns></returns>
        public static ServerQueryResult Delete28nSelects(string connectionString)
        {
            try
            {
                // Used only to read UserID, the SQL login, which the batch maps to a database user
                // id.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

                StringBuilder sb = new StringBuilder();
                // The batch collects this user's existing rows for the four fixed names and orders
                // into #vol and passes them to DEL_STEP. It then drops #vol and inserts one fresh
                // row for each name with orders 1–4.
                sb.Append("declare @user int,@object int set @object = dbo.obj_id('SQUERY_OTBOR') set @user = user_id(@login)\r\n");
                sb.AppendLine("SELECT DISTINCT link INTO #vol FROM object_var WHERE users = @user AND object=@object AND orders IN (1,2,3,4) AND name IN ('БЮДЖЕТ','ИФНС','АТЕ','ДОХОДЫ')");
                sb.AppendLine("EXECUTE DEL_STEP 'object_var',link,'#vol'");
                sb.AppendLine("DROP TABLE #vol");

                // The names and orders inserted here must stay in step with the filters in this
                // method's first statement and in Get28nSelects.
                sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 1,'БЮДЖЕТ',@object,@user)");
                sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 2,'ИФНС',@object,@user)");
                sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 3,'АТЕ',@object,@user)");
                sb.AppendLine("INSERT INTO object_var (orders,name,object,users) VALUES ( 4,'ДОХОДЫ',@object,@user)");

                // A login of null is sent as an empty string.
                SqlParameter pLoginParam = new SqlParameter("@login", (object)builder.UserID ?? string.Empty);
                // The whole batch runs as one command on a connection opened by SqlHelper from the
                // connection string.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, sb.ToString(), Utils.ExtSqlCmdTimeout(connectionString), pLoginParam);
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка Delete28nSelects. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        /// <summary>
        /// Получить отборы по 28Н
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <returns></returns>
        public static ServerQueryResult Get28nSelects(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                // Uses the same user, object, order and name filter as Delete28nSelects, so it
                // reads back the rows created there.
                string sql = "SELECT link,orders,name FROM object_var WHERE users = (select user_id(@login)) AND object=(select dbo.obj_id('SQUERY_OTBOR')) AND orders IN (1,2,3,4) AND name IN ('БЮДЖЕТ','ИФНС','АТЕ','ДОХОДЫ')";

                SqlParameter pLoginParam = new SqlParameter("@login", (object)builder.UserID ?? string.Empty);
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(connectionString), pLoginParam);

                // An empty DataSet is treated as a failure. An empty table is not, and is returned
                // as a successful result.
                if (ds.Tables.Count < 1)
                {
                    string message = "Не удалось получить линки на созданные отборы по 28Н.";
                    Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)));

                    return new ServerQueryResult(null, false, message, message);
                }

                // The caller gets link, orders and name for each selection, and uses the links as
                // selectionLinks in Set28nSelects.
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка Get28nSelects. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Установить отборы по 28Н
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <param name="selectionLinks"></param>
        /// <param name="recordLinks"></param>
        /// <returns></returns>
        public static ServerQueryResult Set28nSelects(string connectionString, String[] selectionLinks, string[] recordLinks)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // selectionLinks and recordLinks are parallel arrays. A shorter recordLinks throws
                // IndexOutOfRangeException, which ends in the catch result.
                for (int i = 0; i < selectionLinks.Length; i++)
                {
                    // A selection with an empty record list is skipped, so its existing records
                    // stay as they are.
                    if (!Misc.IsStringEmpty(recordLinks[i]))
                    {
                        string[] linkrecs = recordLinks[i].Split(',');
                        // The whole batch is built before anything runs, so a non-numeric link
                        // anywhere throws before execution and no statement is executed. For
                        // example, selectionLinks {"10"} and recordLinks {"5,7"} produce one
                        // DELETE for link_up 10 and INSERTs of (10,5) and (10,7).
                        long selectionLink = long.Parse(selectionLinks[i]);
                        sb.AppendFormat("DELETE object_var_records WHERE link_up = {0}\r\n", selectionLink);
                        foreach (string linkrec in linkrecs)
                        {
                            sb.AppendFormat("INSERT object_var_records (link_up,record) VALUES ({0},{1})\r\n", selectionLink, long.Parse(linkrec));
                        }
                    }
                }
                // без отмеченных элементов (отбор "все элементы") выполнять нечего
                if (sb.Length > 0)
                    SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sb.ToString(), Utils.ExtSqlCmdTimeout(connectionString));

                // Success is also returned when nothing was executed.
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка Set28nSelects. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Выгрузить данные из сервиса
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="parametres"></param>
        /// <returns></returns>
        public static ServerQueryResult Get28nData(string connectionString, string[][] parametres)
        {
            try
            {
                // Collects one table per parameter pack that returns data.
                DataSet ds = new DataSet();

                // Each pack needs at least nine elements. Elements 0–2 carry the meanings
                // described below.
                foreach (string[] pack in parametres)
                {
                    // 0 - Строка подключения к удаленному серверу
                    // 1 - Строка подключения к сервису
                    // 2 - Имя владельца документа 

                    SqlParameter[] execParams = new SqlParameter[9];
                    // Null elements are sent as empty strings, so the procedure always receives
                    // nine values.
                    for (int i = 0; i < execParams.Length; i++)
                        execParams[i] = new SqlParameter("@p" + i, (object)pack[i] ?? string.Empty);

                    // The procedure's positional arguments receive the pack elements in the order
                    // 8, 0, 1, 3, 4, 5, 2, 6, 7. Element 8 also names the resulting table.
                    string exec = "exec V_EOD_FO2FNS @p8,@p0,@p1,@p3,@p4,@p5,@p2,@p6,@p7";
                    DataSet data = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, exec, Utils.ExtSqlCmdTimeout(connectionString), execParams);
                    // An empty result is logged only at debug level and skipped. It does not fail
                    // the whole call.
                    if (data == null || data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0)
                    {
                        Logger.Debug(string.Format("При попытке выгрузить информацию по 28Н с сервиса получен пустой набор данных {0}.", Utils.GetConnParams(connectionString)));
                        continue;
                    }

                    // Two packs with the same element 8 would give duplicate table names, and Add
                    // then throws into the catch block.
                    data.Tables[0].TableName = pack[8];
                    // The table is copied because a DataTable can belong to only one DataSet.
                    ds.Tables.Add(data.Tables[0].Copy());
                }

                // If every pack returned nothing, an empty DataSet is still returned as a success.
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка Get28nData. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Получить настройки разбора назначения платежей
        /// </summary>
        /// <param name="connectionString"></param>
        public static ServerQueryResult GetParseSettings(string connectionString)
        {
            try
            {
                // The setting is read through get_val_case with fixed protocol and setting codes.
                DataSet templateData = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "select dbo.get_val_case('PROTOCOLS_EOD_0401002', 'NASTR_EOD_NAZNPLAT_TEMPLATE', 0)", Utils.ExtSqlCmdTimeout(connectionString));
                // Default used when the query returns no cell.
                string template = "0";
                
                // All three checks are needed before the first cell can be read.
                if (templateData.Tables.Count > 0 && templateData.Tables[0].Rows.Count > 0 && templateData.Tables[0].Columns.Count > 0)
                {
                    template = templateData.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    // A missing template is only logged. The method still succeeds, with template
                    // "0".
                    Logger.Error(string.Format("Не удалось получить настройку разбора назначения платежка NASTR_EOD_NAZNPLAT_TEMPLATE. {0}", Utils.GetConnParams(connectionString)));
                }

                // Element 0 is the web.config value ParsePaymentNote and element 1 is the
                // template. The caller depends on this order.
                string[] parseConditions = new string[] { Utils.GetWebConfigSettingValue("ParsePaymentNote"), template };

                // The payload is a plain string array, not compressed data.
                return new ServerQueryResult(parseConditions, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка GetParseSettings. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
    }

    /// <summary>
    /// Перехват необработанных исключений
    /// </summary>
    public class UnhandledExceptionHandler : SoapExtension
    {
        //stream for incoming raw SOAP request/outgoing raw SOAP response
        private Stream m_oldStream = null;
        //stream for incoming modified SOAP request/outgoing modified SOAP response
        private Stream m_newStream = null;

        /// <summary>
        /// Neither overload creates initializer state, so Initialize receives null and does
        /// nothing.
        /// </summary>
        public override object GetInitializer(System.Web.Services.Protocols.LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            return null;
        }

        /// <summary>
        /// Same as the per-method overload: no state is created for the service type either.
        /// </summary>
        public override object GetInitializer(Type serviceType)
        {
            return null;
        }

        /// <summary>
        /// Nothing to set up, because the streams are assigned in ChainStream.
        /// </summary>
        public override void Initialize(object initializer)
        {
        }

        /// <summary>
        /// Keeps the framework's stream and hands back an in-memory buffer. ProcessMessage later
        /// copies between the two through these instance fields.
        /// </summary>
        public override Stream ChainStream(Stream stream)
        {
            m_oldStream = stream;
            m_newStream = new MemoryStream();
            return m_newStream;
        }

        /// <summary>
        /// Copies the rest of the source as text. Neither the reader nor the writer is disposed, so
        /// both streams stay open for the framework.
        /// </summary>
        private static void Copy(Stream fromStream, Stream toStream)
        {
            StreamReader reader = new StreamReader(fromStream);
            StreamWriter writer = new StreamWriter(toStream);
            writer.Write(reader.ReadToEnd());
            writer.Flush();
        }

        /// <summary>
        /// Only two stages move data. Without either copy, the request would not be read or the
        /// response would not reach the client.
        /// </summary>
        public override void ProcessMessage(SoapMessage message)
        {
            switch (message.Stage)
            {
                //before WebMethod execution
                case SoapMessageStage.BeforeDeserialize:
                    // Moves the raw request into the buffer, which the framework then
                    // deserializes.
                    Copy(m_oldStream, m_newStream);
                    // Rewinds the buffer so deserialization reads from the start.
                    m_newStream.Position = 0;
                    break;

                //after WebMethod execution and before SOAP generation
                case SoapMessageStage.AfterSerialize:
                    //Check WebMethod SOAP fault return
                    if (message.Exception != null)
                    {
                        //Pass exception instance
                        Logger.Error("Необработанная ошибка сервиса:::", message.Exception);
                    }

                    // The response was serialized into the buffer, which must be rewound before it
                    // is copied out, or nothing is sent. Any exception has already been logged
                    // above.
                    m_newStream.Position = 0;
                    // Writes the buffered response to the original stream, so the client receives
                    // it unchanged.
                    Copy(m_newStream, m_oldStream);
                    break;
            }
        }
    }
}
