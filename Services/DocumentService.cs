/*
 * Wraps a set of SQL Server stored procedures behind static methods that the web layer calls with
 * a connection string. Most public methods build a T-SQL batch, run it through SqlHelper, log the
 * outcome and return a ServerQueryResult. That result's payload is usually serialized and
 * compressed by Misc, and any failure becomes a false result carrying the exception message rather
 * than a thrown exception. GetSchema chains the private loaders in a fixed order. The alias table
 * that GetAliases loads is handed to SetTableNames so the value and schema result sets get
 * matching names. SaveDocument runs the client's packed batch, an optional control check, the save
 * procedure and temporary-data cleanup on one open connection. Two object codes are answered from
 * tables built in memory instead of server calls.
 */
namespace VALSANO.Web.SmartBudget.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using Microsoft.ApplicationBlocks.Data;
    using KSPrimary;

    /// <summary>
    /// Сервис для работы с документами
    /// </summary>
    public static class DocumentService
    {
        /// <summary>
        /// Возвращает схему объекта на сервере
        /// </summary>
        /// <param name="connectionString">Строка подключения к SQL-серверу</param>
        /// <param name="objectCode">Код объекта, для которого нужно получить схему</param>
        /// <returns>Компрессованную условно сериализованную схему объекта</returns>
        public static ServerQueryResult GetSchema(string connectionString, string objectCode)
        {
            // Every log line in this class appends the output of Utils.GetConnParams for the
            // connection in use, so entries can be tied to a database.
            Logger.Debug(string.Format("Получение схемы объекта [{0}, {1}]", objectCode, Utils.GetConnParams(connectionString)));
            try
            {
                ObjectSchema schema = new ObjectSchema();

                // Each loader catches its own errors and returns null, so a part can be null while
                // the overall result still reports success; only exceptions escaping these calls
                // or the serializer reach the catch below.
                schema.ObjectProperties = GetObjectProperties(connectionString, objectCode);
                schema.ObjectFields = GetObjectFields(connectionString, objectCode);
                // Aliases must be loaded before the next two calls, because both receive
                // schema.ObjectAliases to rename their result tables; a null alias set leaves the
                // default table names.
                schema.ObjectAliases = GetAliases(connectionString, objectCode);
                // GetValues and GetSchemaTables run the same EDIT call with link -1: the first
                // keeps the returned rows, the second keeps only the column metadata of each
                // result set.
                schema.DocumentValues = GetValues(connectionString, objectCode, schema.ObjectAliases);
                schema.SchemaTables = GetSchemaTables(connectionString, objectCode, schema.ObjectAliases);

                // On success the whole ObjectSchema is serialized and compressed into a single
                // payload with the success flag set.
                return new ServerQueryResult(Misc.SerializeAndCompress(schema), true);
            }
            catch (Exception ex )
            {
                Logger.Error(string.Format("Ошибка получения схемы объекта. {0}", Utils.GetConnParams(connectionString)), ex);
                // Failure returns no payload, a false flag, an empty third argument and the
                // exception text as the fourth.
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Экранирует одинарные кавычки для подстановки значения в строковый литерал SQL
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside a '...' literal, e.g. O'Neil
            // becomes O''Neil; null passes through, and string.Format then renders it as nothing,
            // giving ''.
            return value == null ? null : value.Replace("'", "''");
        }
        
        /// <summary>
        /// Значение строкового литерала SQL ('КОД' - КОД), как его передают клиенты; иное значение - как есть
        /// </summary>
        private static string LiteralValue(string value)
        {
            // Strips one outer pair of quotes and turns doubled quotes back into single ones, e.g.
            // 'A''B' becomes A'B; a lone quote, a value without quotes at both ends, or null is
            // returned unchanged.
            return value != null && value.Length > 1 && value.StartsWith("'") && value.EndsWith("'")
                ? value.Substring(1, value.Length - 2).Replace("''", "'")
                : value;
        }

        /// <summary>
        /// Получает данные свойств объекта.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        /// <param name="objectCode">Код объекта.</param>
        /// <returns>DataTable с данными о свойствах объекта.</returns>
        private static DataSet GetObjectProperties(string connectionString, string objectCode)
        {
            // The command text is built before the try block so the catch can log exactly what was
            // run.
            string cmd = string.Format("exec obj '{0}'", EscapeSql(objectCode));
            
            try
            {
                Logger.Debug(string.Format("Получение свойств объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)));
                DataSet dataSet;
                // The switch matches on the upper-cased code; a null code fails here inside the
                // try, which logs the error and returns null.
                switch (objectCode.ToUpper())
                {
                    case "DICTIONARY_FMTQUERY":
                    case "DICTIONARY_SETTINGS_LOGICAL":
                        // For the two local codes, a one-table set is built with the same column
                        // names the server result is read by, and one row is added per code.
                        // Rows.Add with three values leaves TYPE as DBNull.
                        dataSet = new DataSet();
                        dataSet.Tables.Add(new DataTable("ObjectProperties"));
                        foreach (var column in new[] { "LINK", "CODE", "NAME", "TYPE" })
                        {
                            dataSet.Tables[0].Columns.Add(column);
                        }

                        if (objectCode.Equals("DICTIONARY_SETTINGS_LOGICAL"))
                        {
                            dataSet.Tables[0].Rows.Add(
                                "-1",
                                "DICTIONARY_SETTINGS_LOGICAL",
                                "Справочник логических операций");
                        }

                        if (objectCode.Equals("DICTIONARY_FMTQUERY"))
                        {
                            dataSet.Tables[0].Rows.Add(
                                "-1",
                                "DICTIONARY_FMTQUERY",
                                "Выбор запроса формата строки");
                        }

                        break;
                    default:
                        // Every other code goes to the server through the obj procedure, with the
                        // command timeout taken from Utils.ExtSqlCmdTimeout.
                        dataSet = SqlHelper.ExecuteDataset(
                            connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));

                        break;
                }

                // The properties set must have at least one table whose first table has a row;
                // otherwise the throw lands in the catch below, and the caller gets null.
                if (dataSet == null || dataSet.Tables.Count < 1 || dataSet.Tables[0].Rows.Count < 1)
                {
                    throw new Exception("Датасет не инициализирован, не содержит таблиц или в первой таблице нет строк");
                }

                // Таблицам dataSet'а задаем название чтобы упросить обращение к ним через индексы
                dataSet.Tables[0].TableName = "ObjectProperties";

                // Only the first table is renamed, to ObjectProperties; any further tables keep
                // the names the data layer gave them.
                return dataSet;
            }
            catch (Exception ex)
            {

                Logger.Error(string.Format("Ошибка получения свойств объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)), ex);
                // Errors are logged and turned into null rather than rethrown, so every caller has
                // to test the return value.
                return null;
            }
        }

        /// <summary>
        /// Получает поля объекта.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        /// <param name="objectCode">Код объекта.</param>
        /// <returns>DataTable с данными о полях объекта.</returns>
        private static DataSet GetObjectFields(string connectionString, string objectCode)
        {
            // The fields procedure is expected to return at least four result sets, which are
            // renamed view, edit, select and property below.
            string cmd = string.Format("exec GET_OBJECT_FIELDS @cObj = '{0}'", EscapeSql(objectCode));

            try
            {
                Logger.Debug(string.Format("Получение полей объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)));
                DataSet dataSet;
                switch (objectCode.ToUpper())
                {
                    case "DICTIONARY_FMTQUERY":
                    case "DICTIONARY_SETTINGS_LOGICAL":
                        // The local variant fills only the first table with a FIELD_DATA/TITLE
                        // row. The middle two tables are empty and have no columns. The fourth has
                        // just a PROP_CODE column, so the set passes the four-table check below.
                        dataSet = new DataSet();
                        dataSet.Tables.Add(new DataTable());
                        dataSet.Tables[0].Columns.Add("FIELD_DATA");
                        dataSet.Tables[0].Columns.Add("TITLE");
                        if (objectCode.Equals("DICTIONARY_SETTINGS_LOGICAL"))
                        {
                            dataSet.Tables[0].Rows.Add("NAME", "Логическая операция");
                        }

                        if (objectCode.Equals("DICTIONARY_FMTQUERY"))
                        {
                            dataSet.Tables[0].Rows.Add("NAME", "Название запроса");
                        }

                        dataSet.Tables.Add(new DataTable());
                        dataSet.Tables.Add(new DataTable());
                        dataSet.Tables.Add(new DataTable());
                        dataSet.Tables[3].Columns.Add("PROP_CODE");
                        break;
                    default:
                        dataSet = SqlHelper.ExecuteDataset(
                            connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));

                        break;
                }

                // Fewer than four tables counts as an error and yields null; tables beyond the
                // fourth keep their default names.
                if (dataSet == null || dataSet.Tables.Count < 4)
                {
                    throw new Exception("Датасет не инициализирован или не содержит необходимого количества таблиц");
                }

                // Таблицам dataSet'а задаем название чтобы упросить обращение к ним через индексы
                dataSet.Tables[0].TableName = "view";
                // Renaming by position means the procedure's result-set order must stay view,
                // edit, select, property.
                dataSet.Tables[1].TableName = "edit";
                dataSet.Tables[2].TableName = "select";
                dataSet.Tables[3].TableName = "property";
                return dataSet;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения полей объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)), ex);
                return null;
            }
        }

        /// <summary>
        /// Возвращает таблицу алиасов
        /// </summary>
        private static DataSet GetAliases(string connectionString, string objectCode)
        {
            // The first result set of the aliases procedure is the alias list read by
            // SetTableNames through its calias and orders columns; a second set, when present, is
            // named saveAlias.
            string cmd = string.Format("exec EDIT_ALIASES @ObjCode = '{0}'", EscapeSql(objectCode));

            try
            {
                Logger.Debug(string.Format("Получение алиасов объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)));
                DataSet dataSet;
                switch (objectCode.ToUpper())
                {
                    case "DICTIONARY_FMTQUERY":
                    case "DICTIONARY_SETTINGS_LOGICAL":
                        // The local codes get one empty table without columns or rows, so
                        // SetTableNames finds nothing to rename.
                        dataSet = new DataSet();
                        dataSet.Tables.Add(new DataTable());
                        break;
                    default:
                        dataSet = SqlHelper.ExecuteDataset(
                            connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                        break;
                }

                if (dataSet == null || dataSet.Tables.Count < 1)
                {
                    throw new Exception("DataSet не инициализирован или не содержит таблиц");
                }

                dataSet.Tables[0].TableName = "alias";

                // The saveAlias table is optional; a single-table result is still accepted.
                if (dataSet.Tables.Count > 1)
                {
                    dataSet.Tables[1].TableName = "saveAlias";
                }

                return dataSet;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения таблиц объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)), ex);
                return null;
            }
        }


        /// <summary>
        /// Устанавливает на клиенте имена таблиц в DataSet.
        /// </summary>
        private static void SetTableNames(string connectionString, DataSet baseDataSet, DataSet aliases)
        {
            // A null alias set, which is what a failed GetAliases returns, or one without tables
            // leaves all table names untouched.
            if (aliases == null || aliases.Tables.Count < 1)
            {
                return;
            }

            // Each alias row pairs a display name in calias with a 1-based table position in
            // orders.
            foreach (DataRow dr in aliases.Tables[0].Rows)
            {
                string tableAlias = dr["calias"].ToString();
                string tableIndex = dr["orders"].ToString();

                short ti;
                // A position that does not parse as a 16-bit integer is logged and that row is
                // skipped; the other rows are still applied.
                if (!short.TryParse(tableIndex, out ti))
                {
                    Logger.Error(string.Format("Не удалость получить номер таблицы {0} из таблицы alias. Int16.TryParse({1}) failed. {2}", tableAlias, tableIndex, Utils.GetConnParams(connectionString)));
                    continue;
                }

                // Positions past the end are ignored, and 0 as well as 1 both map to the first
                // table: with three tables, orders 3 renames index 2, orders 4 is skipped, and
                // orders 0 renames index 0.
                if (ti > baseDataSet.Tables.Count)
                {
                    continue;
                }
                if(ti > 0)
                {
                    ti--;
                }

                // Names are stored lower-cased and trimmed, so consumers look tables up as, for
                // example, " Main " becomes "main". Giving a name already held by another table in
                // the same DataSet makes the setter throw, which ends up in the calling method's
                // catch.
                baseDataSet.Tables[ti].TableName = 
                    tableAlias
                        .ToLower()
                        .Trim();
            }
        }

        /// <summary>
        /// Возвращает таблицы значений объекта
        /// </summary>
        private static DataSet GetValues(string connectionString, string objectCode, DataSet aliases)
        {
            // Runs the edit procedure with link -1 and the escaped object code inlined in the
            // text.
            string cmd = string.Format("exec EDIT @Link=-1, @ObjCode='{0}'", EscapeSql(objectCode));

            try
            {
                Logger.Debug(string.Format("Получение таблиц объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)));
                DataSet dataSet;
                switch (objectCode.ToUpper())
                {
                    case "DICTIONARY_FMTQUERY":
                    case "DICTIONARY_SETTINGS_LOGICAL":
                        // The local codes get three empty tables and no server call.
                        dataSet = new DataSet();
                        dataSet.Tables.Add(new DataTable());
                        dataSet.Tables.Add(new DataTable());
                        dataSet.Tables.Add(new DataTable());
                        break;
                    default:
                        dataSet = SqlHelper.ExecuteDataset(
                            connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                        break;
                }

                if (dataSet == null || dataSet.Tables.Count < 1)
                {
                    // Although this throws a NullReferenceException, it is caught by the general
                    // catch below like any other error and turned into null.
                    throw new NullReferenceException("DataSet не инициализирован или не содержит таблиц");
                }

                // Value tables are renamed from the shared alias list so their names match those
                // of the schema tables built by GetSchemaTables.
                SetTableNames(connectionString, dataSet, aliases);

                return dataSet;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения таблиц объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)), ex);
                return null;
            }
        }

        /// <summary>
        /// Возвращает данные схемы таблиц объекта
        /// </summary>
        private static DataSet GetSchemaTables(string connectionString, string objectCode, DataSet aliases)
        {
            // Same batch as GetValues; here only the column schema of each result set is kept, not
            // its rows.
            string cmd = string.Format("exec EDIT @Link=-1, @ObjCode='{0}'", EscapeSql(objectCode));

            try
            {
                Logger.Debug(string.Format("Получение схем таблиц объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)));
                DataSet dataSetSchemaTables;
                switch (objectCode.ToUpper())
                {
                    case "DICTIONARY_FMTQUERY":
                    case "DICTIONARY_SETTINGS_LOGICAL":
                        dataSetSchemaTables = new DataSet();
                        dataSetSchemaTables.Tables.Add(new DataTable());
                        dataSetSchemaTables.Tables.Add(new DataTable());
                        dataSetSchemaTables.Tables.Add(new DataTable());
                        break;
                    default:
                        // A reader is used so that GetSchemaTable can describe each result set's
                        // columns without the rows being loaded into a DataSet.
                        SqlDataReader reader =
                            SqlHelper.ExecuteReader(
                                connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));

                        if (reader == null)
                        {
                            throw new Exception("DataReader не инициализирован");
                        }

                        dataSetSchemaTables = new DataSet("SchemaTables");

                        // The reader starts positioned on the first result set, so the do-while
                        // reads that one before NextResult moves on; each schema table is named by
                        // its position, "0", "1" and so on, until SetTableNames replaces those
                        // names.
                        int i = 0;
                        do
                        {
                            DataTable schemaTable = reader.GetSchemaTable();
                            schemaTable.TableName = (i++).ToString();
                            dataSetSchemaTables.Tables.Add(schemaTable);
                        }
                        while (reader.NextResult());
                        // The reader is closed only after all result sets have been walked.
                        reader.Close();
                        break;
                }

                // The same alias positions are applied, so schema table N and value table N end up
                // with the same name.
                SetTableNames(connectionString, dataSetSchemaTables, aliases);

                return dataSetSchemaTables;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения схем таблиц объекта {0} [{1}] [{2}]", objectCode, cmd, Utils.GetConnParams(connectionString)), ex);
                return null;
            }
        }

        /// <summary>
        /// Возвращает данные таблиц документа по коду и линку
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="documentCode">код документа</param>
        /// <param name="documentLink">линк документа</param>
        /// <param name="initialMode">- Инициализация, если true, то первоначальная инициализация, а не только в случае if @Link=-1</param>
        /// <param name="links">на сервере будут создана таблица #TMP_LOOK_PLAT со значениями REF2 для основного вида</param>
        public static ServerQueryResult GetDocumentValues(string connectionString, string documentCode, string documentLink, bool initialMode, string[] links)
        {
            // The document link goes in as the @link parameter, while the code is escaped and
            // inlined.
            string cmd = string.Format("exec EDIT @Link=@link, @ObjCode='{0}'", EscapeSql(documentCode));
            var parameters = new List<SqlParameter> { new SqlParameter("@link", documentLink) };
            Logger.Debug(string.Format("Получаем данные документа [{0}, {1}]", cmd, Utils.GetConnParams(connectionString)));
            try
            {
                // In initial mode with links supplied, the temp-table script is prepended to the
                // same batch, so EDIT runs in the session that holds #TMP_LOOK_PLAT. Each link
                // must parse as a number, and a FormatException ends in the catch below.
                if (initialMode && links != null)
                {
                    var tmpTableSql = PrepareTempTableSql("#TMP_LOOK_PLAT", "REF2 int", links);
                    cmd = string.Format("{0}{1}", tmpTableSql, cmd);
                }

                DataSet docDataSet = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString), parameters.ToArray());

                // Aliases come from a separate call; if it fails it returns null and the document
                // tables keep their default names.
                DataSet aliases = GetAliases(connectionString, documentCode);
                SetTableNames(connectionString, docDataSet, aliases);

                if (docDataSet == null)
                {
                    return new ServerQueryResult(null, false, "", " Получен documentValues == null");
                }

                // The full document set, renamed, is serialized and compressed as the payload.
                return new ServerQueryResult(Misc.SerializeAndCompress(docDataSet), true);

            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при получении данных документа. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        
        /// <summary>
        /// Получает данные дополнений бушгалтерских корреспонденций.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        public static ServerQueryResult GetBKFields(string connectionString)
        {
            Logger.Debug(string.Format("Запрос схемы БК. {0}", Utils.GetConnParams(connectionString)));
            try
            {
                // Only SqlException is caught here, so any other exception, including one from
                // serialization, goes to the caller.
                DataSet bkFieldsDataSet = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, "exec get_bk_fields", Utils.ExtSqlCmdTimeout(connectionString));

                Logger.Debug(string.Format("Схема БК получена. {0}", Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(Misc.SerializeAndCompress(bkFieldsDataSet), true);
            }
            catch (SqlException ex)
            {
                Logger.Error(string.Format("Ошибка при получении схемы БК. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Возвращает список документов
        /// </summary>
        public static ServerQueryResult GetDocumentsList(string connectionString, string objCode)
        {
            Logger.Debug(string.Format("Получение списка документов [{0}] [{1}]", Utils.GetConnParams(connectionString), objCode));

            DataSet dataSet;
            try
            {
                // The object code is passed as the @objCode parameter of the LIST procedure.
                dataSet = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, "exec LIST @cObjCode = @objCode",
                    Utils.ExtSqlCmdTimeout(connectionString), new SqlParameter("@objCode", objCode));

            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при получении списка документов. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            
            // Only the first table is returned; a set without tables gives a false flag, and the
            // null is still handed to Misc.SerializeAndCompress. That call and this check sit
            // outside the try, so their exceptions reach the caller.
            var documentList = dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
            return new ServerQueryResult(Misc.SerializeAndCompress(documentList), (documentList != null));
        }

        /// <summary>
        /// Deletes the save scratch data for a RID and object code: an empty RID is sent as the SQL
        /// null literal, any other value as an escaped quoted string. The connection's
        /// ConnectionTimeout serves as the command timeout.
        /// </summary>
        private static void ClearTemporary(SqlConnection sqlConnection, string guidStr, string objectCode)
        {
            guidStr = Misc.IsStringEmpty(guidStr) ? "null" : "'" + EscapeSql(guidStr) + "'";
            SqlHelper.ExecuteNonQuery(
                sqlConnection, CommandType.Text, string.Format("exec dbo.[SYS_TABLE_DELETE] @RID = {0}, @ObjCode = '{1}'", guidStr, EscapeSql(objectCode)), sqlConnection.ConnectionTimeout);
        }

        /// <summary>
        /// Сохраняет документ
        /// </summary>
        public static SaveDocumentResult SaveDocument(string connectionString, string link, string objectCode, byte[] saveData, bool skipControl, bool newSave, string guidStr)
        {
            // Returns a SaveDocumentResult: S is the success flag, ER the error text, LN the saved
            // link, HT the compressed HTML report, CDR the control result and D the compressed
            // list row of the saved document.
            Logger.Debug(string.Format("Сохранение документа {0}, [{1}]", objectCode, Utils.GetConnParams(connectionString)));

            var result = new SaveDocumentResult();

            SqlConnection sqlConnection = null;
            try
            {
                // One connection carries every step of the save, so anything the client's batch
                // leaves in session scope is still visible to the control, save and cleanup calls.
                sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open(); 

                // The payload unpacks to a string array: entry 0 is the batch used for an ordinary
                // save, entry 1 the batch used when newSave is set. An array with fewer than two
                // entries throws and the save is reported as failed.
                string[] packData = Misc.UnPackData<string[]>(saveData);
                string csql = packData[0];
                string csql2 = packData[1];
                // From here on only csql and csql2 are used; the packed array and the byte buffer
                // are no longer referenced.
                packData = null;
                saveData = null;

                int sqlCmdTimeout = Utils.ExtSqlCmdTimeout(connectionString);
                //Сохранение первого документа
                if (newSave)
                {
                    SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, csql2, sqlCmdTimeout);
                }
                else
                {
                    SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, csql, sqlCmdTimeout);
                }
                // Control runs unless the caller skips it. A missing state, which ControlDocument
                // leaves after a SqlException, or a state above 2 stops the save: state 3 stops
                // it, state 2 continues. On that path ER is set, S is not assigned and the
                // connection is still closed by finally.
                if (!skipControl)
                {
                    result.CDR = ControlDocument(sqlConnection, connectionString, objectCode, guidStr, link);
                    if (!result.CDR.ST.HasValue || result.CDR.ST > 2)
                    {
                        Logger.Debug(string.Format("Документ не прошел контроль State = {0}. {1}", result.CDR.ST, Utils.GetConnParams(connectionString)));
                        result.ER = "Не прошел контроль";
                        if (newSave)
                        {
                            // Scratch data keyed by the RID exists only on the newSave path, so
                            // only that path deletes it before returning.
                            ClearTemporary(sqlConnection, guidStr, objectCode);
                        }
                        return result;
                    }
                    else
                    {
                        Logger.Debug(string.Format("Результат контроля = [{0}] {1}", result.CDR.ST, Utils.GetConnParams(connectionString)));
                    }
                }

                DataSet dataSet;
                string cmd;
                if (newSave)
                {
                    // In this branch cmd only feeds the mismatch log further down; the procedure
                    // itself runs through the SqlCommand built next.
                    cmd = string.Format("exec dbo.[SAVE] @ObjCode = '{0}', @RID = '{1}', @Link={2}, @isSlimClient=1", objectCode, guidStr, link);
                    SqlCommand save = new SqlCommand();
                    save.CommandTimeout = sqlCmdTimeout;
                    save.Connection = sqlConnection;
                    save.CommandType = CommandType.StoredProcedure;
                    SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, "declare @noop_var int set @noop_var=NULL ", sqlCmdTimeout);

                    save.CommandText = "dbo.[SAVE]";
                    save.Parameters.Add( new SqlParameter("@ObjCode", SqlDbType.VarChar,30 ) );
                    save.Parameters[ "@ObjCode" ].Direction = ParameterDirection.Input;
                    save.Parameters[ "@ObjCode" ].Value = objectCode;

                    save.Parameters.Add( new SqlParameter("@RID", SqlDbType.VarChar ) );
                    save.Parameters[ "@RID" ].Direction = ParameterDirection.Input;
                    save.Parameters[ "@RID" ].Value = guidStr;

                    // @Link is input-output, so the procedure can hand back the link of the saved
                    // document; it is read after Fill, and if it comes back as DBNull, ToString
                    // gives an empty LN and the follow-up block below is skipped.
                    save.Parameters.Add( new SqlParameter("@Link", SqlDbType.Int ) );
                    save.Parameters[ "@Link" ].Direction = ParameterDirection.InputOutput;
                    save.Parameters[ "@Link" ].Value = link;
                    save.Parameters.Add( new SqlParameter("@isSlimClient", SqlDbType.Int ) );
                    save.Parameters[ "@isSlimClient" ].Direction = ParameterDirection.Input;
                    save.Parameters[ "@isSlimClient" ].Value = 1;
                    
                    // Fill is given an already open connection, so it leaves that connection open
                    // for the remaining steps; output parameter values are readable once Fill has
                    // consumed the results.
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = save;

                    dataSet = new DataSet();
                    da.Fill( dataSet );
                    result.LN = save.Parameters[ "@Link" ].Value.ToString();
                }
                else
                {
                    // The ordinary save runs SAVE_DOC; LN is taken from the link column of the
                    // first table's first row, or left empty when that column is absent.
                    cmd = string.Format("exec SAVE_DOC @cObjCode='{0}'", EscapeSql(objectCode));
                    dataSet = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, cmd, sqlCmdTimeout);

                    if (dataSet.Tables.Count > 0)
                    {
                        result.LN = dataSet.Tables[0].Columns.IndexOf("link") < 0 ? "" : dataSet.Tables[0].Rows[0]["link"].ToString();
                    }
                }

                // The HTML report is built from whatever result sets the chosen save procedure
                // returned.
                HTMLReportData htmlReportData = HTMLReport.GetHtmlCode(dataSet, connectionString);
                result.HT = Misc.SerializeAndCompress(htmlReportData.HTMLCode);

                // After a successful save on the newSave path the RID scratch data is removed as
                // well, on the same connection.
                if (newSave)
                {
                    ClearTemporary(sqlConnection, guidStr, objectCode);
                }

                // Проверим код сохраненного объекта
                if (!Misc.IsStringEmpty(result.LN) && !result.LN.StartsWith("-"))
                {
                    // The refreshed list row of the saved document is sent back in D; a failed
                    // lookup returns null and D simply stays unset.
                    DataSet ds = GetDocListData(sqlConnection, objectCode, new [] { result.LN });
                    if (ds != null)
                    {
                        result.D = Misc.SerializeAndCompress(ds.Tables[0]);
                    }


                    // The stored object code is read for the saved link through dbo.obj_code and
                    // compared case-insensitively with the requested one. A mismatch is only
                    // logged, together with the executed SQL, and the save still reports success.
                    DataSet objCodeData = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text,
                        string.Format("select dbo.obj_code(object) from rem1 where link ={0}", result.LN), sqlCmdTimeout);

                    if (objCodeData.Tables.Count > 0 && objCodeData.Tables[0].Rows.Count > 0)
                    {
                        var resultObjCode = objCodeData.Tables[0].Rows[0][0].ToString();
                        if (!objectCode.Equals(resultObjCode, StringComparison.InvariantCultureIgnoreCase))
                        {
                            string fullCsql = (newSave ? csql2 : csql) + string.Format(" \r\n{0}", cmd);
                            Logger.Error(string.Format(
                                "Код сохраняемого и сохраненного объекта не совпадают. Исходный {0} Сохраненный {1}. {2}. \r\n{3}", 
                                objectCode, resultObjCode, Utils.GetConnParams(connectionString), fullCsql));
                        }
                    }
                    else
                    {
                        Logger.Error(string.Format("Не удалось получить код объекта из rem1. {0}", Utils.GetConnParams(connectionString)));
                    }

                }

                // The connection is closed on the success path here; finally closes it on every
                // other path.
                sqlConnection.Close();

                Logger.Debug(string.Format("Линк сохраненного документа [{0}]  {1}", result.LN,  Utils.GetConnParams(connectionString)));
                result.S = true;
            }
            catch (Exception ex)
            {
                // ER is appended to rather than replaced, and line breaks are removed from the
                // exception message so the text stays on one line.
                result.ER += string.Format("Ошибка сохранения документа [{0}]", ex.Message.Replace("\r\n", ""));
                Logger.Error(string.Format("Ошибка при сохранении документа. {0}", Utils.GetConnParams(connectionString)), ex);
                if (newSave)
                {
                    try
                    {
                        // Cleanup after a failure runs in its own try, so an error there is logged
                        // together with the original exception and does not replace the result.
                        ClearTemporary(sqlConnection, guidStr, objectCode);
                    }
                    catch (Exception)
                    {
                        Logger.Error(string.Format("Ошибка удаления временной таблицы сохранения. {0}", Utils.GetConnParams(sqlConnection.ConnectionString)), ex);
                    }
                }
                result.S = false;
            }
            finally
            {
                try
                {
                    // Closing happens only if the connection was opened and is still open; errors
                    // while closing are logged and do not change the returned result.
                    if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                    {
                        sqlConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Ошибка закрытия sqlConnection сохранения. {0}", Utils.GetConnParams(connectionString)), ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Возвращает datasetDocList
        /// </summary>
        /// <param name="sqlConnection">открытое соединение</param>
        /// <param name="objCode">код объекта</param>
        /// <param name="links">массив линков документов</param>
        public static DataSet GetDocListData(SqlConnection sqlConnection, string objCode, string[] links)
        {
            // A fresh GUID keys this call's rows in dbo.SYS_LINK, so the LIST procedure, called
            // with the same @rid, sees only the links of this call.
            string ridStr = string.Format("'{0}'", Guid.NewGuid());
            StringBuilder addTableFiller = new StringBuilder("");
            // One INSERT per link, with the link text inlined as given: links {"10","11"} give two
            // INSERT lines followed by the LIST call and the delete of the GUID's rows, all in one
            // batch.
            foreach (var link in links)
            {
                addTableFiller.Append(
                    string.Format(
                        " INSERT dbo.SYS_LINK (link, rid) VALUES ({0},{1}) \r\n", link, ridStr));
            }

            string tableDelCmd = string.Format(" exec dbo.SYS_LINK_DELETE @RID={0}", ridStr);
            addTableFiller.Append(
                string.Format(
                    " exec [dbo].[LIST] @cObjCode='{0}',@rid={1}\r\n {2}", EscapeSql(objCode), ridStr, tableDelCmd));

            try
            {
                // The caller must pass an open connection; the batch runs with its
                // ConnectionTimeout, and the first result table is the list data.
                return SqlHelper.ExecuteDataset(
                            sqlConnection, CommandType.Text, addTableFiller.ToString(),
                            sqlConnection.ConnectionTimeout);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format(
                            "Ошибка получения строки списка документов. [{0}, {1}] {2}", 
                            objCode, string.Join(":", links), Utils.GetConnParams(sqlConnection.ConnectionString)), ex);
                // When the batch fails, the rows for this GUID are deleted in a separate command
                // before null is returned.
                SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, tableDelCmd,
                            sqlConnection.ConnectionTimeout);
                return null;
            }
        }

        /// <summary>
        /// Удаляет документы из списка
        /// </summary>
        public static ServerQueryResult DeleteDocuments(string connectionString, string objLink, string[] links, string deleteMethod)
        {
            // The result starts as failed; U is overwritten at each stage so that an exception's
            // message is appended to the text of the stage that was running.
            var serverQueryResult = new ServerQueryResult(null, false);

            try
            {
                // links is checked before the log line because string.Join throws on a null array.
                if (links == null)
                {
                    serverQueryResult.S = false;
                    serverQueryResult.L = "Передан не инициализированный список удаляемых документов links";
                    return serverQueryResult;
                }

                Logger.Debug(string.Format("Удаляем документы {0} из документа {1}, методом {2}, параметры: {3}", string.Join(",", links), objLink, deleteMethod, Utils.GetConnParams(connectionString)));

                if (Misc.IsStringEmpty(objLink))
                {
                    serverQueryResult.S = false;
                    serverQueryResult.L = "Не указан объект из которого удаляются документы";
                    return serverQueryResult;
                }

                if (Misc.IsStringEmpty(deleteMethod))
                {
                    serverQueryResult.S = false;
                    serverQueryResult.L = "Не задан метод удаления документов";
                    return serverQueryResult;
                }

                // If a long.Parse below fails, U ends up as this preparation message plus ". " and
                // the exception text.
                serverQueryResult.U = string.Format(
                    "Ошибка подготовки запроса удаления документов {0} из документа {1}, методом {2}", 
                    string.Join(",", links), objLink, deleteMethod);
                var cmd = new StringBuilder();
                // The batch creates #t_doc_links and adds one row per link, each paired with
                // objLink; both values go through long.Parse, so non-numeric input stops before
                // any SQL runs.
                cmd.AppendLine("create table #t_doc_links(link int, object int)");
                foreach (string link in links)
                {
                    cmd.AppendFormat("insert into #t_doc_links values({0},{1}){2}", long.Parse(link), long.Parse(objLink), Environment.NewLine);
                }

                // The deleteMethod text is appended as-is to the same batch, so it runs in the
                // session where #t_doc_links exists.
                cmd.AppendLine(deleteMethod);



                serverQueryResult.U = "Ошибка запроса удаления документов из базы";
                DataSet dataSet = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, cmd.ToString(), Utils.ExtSqlCmdTimeout(connectionString));

                string errMessage = "";

                var htmlReportData = HTMLReport.GetHtmlCode(dataSet, connectionString);
                // The protocol is read only when the HTML report is non-empty and the first table
                // has a del column.
                if (!Misc.IsStringEmpty(htmlReportData.HTMLCode) && CheckExistance(dataSet, 0, "del", out errMessage))
                {
                    // S is true only when every protocol row has del = 1: with three rows of which
                    // two are deleted, S is false and L reports deleted documents. With no rows, 0
                    // equals 0, so S is true and L is left alone.
                    DataRow[] deletedRows = dataSet.Tables[0].Select("del = 1");

                    serverQueryResult.D = Misc.SerializeAndCompress(htmlReportData.HTMLCode);
                    serverQueryResult.S = (deletedRows.Length == dataSet.Tables[0].Rows.Count);
                    if (deletedRows.Length > 0)
                    {
                        serverQueryResult.L = "Есть удаленные документы";
                    }

                    // Clearing errMessage makes the assignment below leave U empty after a
                    // readable protocol.
                    errMessage = "";
                }
                else
                {
                    serverQueryResult.U = "Ошибка чтения протокола удаления";
                }

                serverQueryResult.U = errMessage;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при удалении документов. {0}", Utils.GetConnParams(connectionString)), ex);
                serverQueryResult.U += string.Format(". {0}", ex.Message);
                serverQueryResult.S = false;
            }

            return serverQueryResult;
        }

        /// <summary>
        /// Checks run in order: null set, then table index, then column. Each later message is the
        /// general value-error text followed by the specific cause, e.g. index 0 on a set without
        /// tables gives the prefix plus the missing-table text for 0.
        /// </summary>
        private static bool CheckExistance(DataSet dataSet, int tableIndex, string columnName, out string errMessage)
        {
            if (dataSet == null)
            {
                errMessage = "Передан не инициализированный DataSet.";
                return false;
            }

            errMessage = "Ошибка значения DataSet.";
            if (dataSet.Tables.Count <= tableIndex)
            {
                errMessage = errMessage + string.Format("Отсутствует таблица с индексом {0}", tableIndex);
                return false;
            }

            if (!dataSet.Tables[tableIndex].Columns.Contains(columnName))
            {
                errMessage = errMessage + string.Format("Отсутствует колонка {0}", columnName);
                return false;
            }

            errMessage = "";
            return true;
        }

        /// <summary>
        /// Runs the CHECK procedure on the caller's open connection. The link goes in as a
        /// parameter, and the RID is sent as null when empty. cs is used only to build the HTML
        /// report.
        /// </summary>
        private static ControlDocumentResult ControlDocument(
            SqlConnection sqlConnection, string cs, string objectCode, string guid, string link)
        {
            var controlResult = new ControlDocumentResult();

            try
            {
                guid = Misc.IsStringEmpty(guid) ? "null" : "'" + EscapeSql(guid) + "'";
                var dataSet = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text,
                    string.Format("exec dbo.[CHECK] @RID = {0}, @ObjCode = '{1}', @Link=@link", guid, EscapeSql(objectCode)),
                    sqlConnection.ConnectionTimeout, new SqlParameter("@link", link));
                // ST is the HTMLReport result of the control output, or 0 when the procedure
                // returned no tables.
                var checkResult = 0;
                if (dataSet.Tables.Count > 0)
                {
                    var htmlReportData = HTMLReport.GetHtmlCode(dataSet, cs);
                    controlResult.HT = Misc.SerializeAndCompress(htmlReportData.HTMLCode);
                    checkResult = htmlReportData.Result;
                }

                controlResult.ST = checkResult;
            }
            catch (SqlException ex)
            {
                // Only SqlException is handled: ER gets the detailed message and ST stays unset,
                // which SaveDocument treats as a failed control; other exceptions reach
                // SaveDocument's catch.
                var message = SqlCommon.DetailedSqlExceptionMessage(ex);
                Logger.Error(string.Format("Ошибка при выполнении процедуры контроля: {0}. {1}", message, 
                    Utils.GetConnParams(sqlConnection.ConnectionString)));

                controlResult.ER = message;
            }

            return controlResult;
        }

        /// <summary>
        /// Подготавливает команду создания и заполнения временной таблицы
        /// Таблица будет создана в контексте текущей сессии
        /// </summary>
        /// <param name="tableName">имя таблицы начинающееся на #</param>
        /// <param name="fields">массив полей с типами. Например new [] { "REF2 int", "REF3 int" }</param>
        /// <param name="values">массив записей - числа. Например new [] { new [] { "2", "3" } , new [] { "2", "4" } }</param>
        public static string PrepareTempTableSql(string tableName, string[] fields, string[][] values)
        {
            // Builds one batch: drop the temp table if it already exists in tempdb, create it,
            // then one INSERT per row. For example, "#T", {"REF2 int","REF3 int"} and {{"2","3"}}
            // give IF object_id('tempdb..#T') is not null DROP TABLE #T CREATE TABLE #T (REF2
            // int,REF3 int) INSERT INTO #T (REF2,REF3) VALUES (2,3).
            StringBuilder fieldListBuilder = new StringBuilder("");
            StringBuilder sb = new StringBuilder(string.Format("IF object_id('tempdb..{0}') is not null DROP TABLE {0}", tableName));

            sb.AppendFormat(" CREATE TABLE {0} (", tableName);
            for (int i = 0; i < fields.Length; i++)
            {
                // The column name is the text before the first space of the trimmed definition, so
                // "REF2 int" contributes REF2.
                string[] withoutType = fields[i].Trim().Split(new[] { ' ' });
                fieldListBuilder.AppendFormat("{0},", withoutType[0]);
            }

            // Column definitions are copied verbatim into CREATE TABLE; only the name list for the
            // INSERT is derived.
            sb.AppendFormat( "{0})", string.Join(",", fields));

            string fieldList = fieldListBuilder.ToString().Trim(',');
            for (int i = 0; i < values.Length; i++)
            {
                // Every value goes through long.Parse, so non-numeric text throws a
                // FormatException before any SQL exists, and the numbers are written back in
                // normal form, "007" as 7. A row whose length differs from the field count fails
                // only when the server runs the batch.
                sb.AppendFormat(" INSERT INTO {0} ({1}) VALUES ({2})", tableName, fieldList, string.Join(",", Array.ConvertAll(values[i], long.Parse)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Готовит временную таблицу с одним полем
        /// Таблица будет создана в контексте текущей сессии
        /// </summary>
        /// <param name="tableName">Имя таблицы начинающееся с #</param>
        /// <param name="field">Поле с описанием типа. Например 'REF2 int'</param>
        /// <param name="fieldValues">Значения, например '2','3','23','5'</param>
        public static string PrepareTempTableSql(string tableName, string field, string[] fieldValues)
        {
            // Wraps each value into a one-column row: "#X", "LINK int" and {"5","7"} give two
            // INSERTs, VALUES (5) and VALUES (7). fieldValues must not be null, since its Length
            // is read first.
            var fields = new [] { field };
            var values = new string[fieldValues.Length][];
            for (var i = 0; i < fieldValues.Length; i++)
            {
                values[i] = new[] {fieldValues[i]};
            }

            return PrepareTempTableSql(tableName, fields, values);
        }

        /// <summary>
        /// Возвращает значения аналитических признаков из указанных документов
        /// </summary>
        public static ServerQueryResult GetDocsAnaliticSigns(string connectionString, string docCode, string[] links)
        {
            // cmd is declared outside the try so both catch blocks can log the batch that was
            // built.
            string cmd = string.Empty;
            try
            {
                Logger.Debug(string.Format("Получаем значения аналитических признаков [{0}, {1}]", docCode, Utils.GetConnParams(connectionString)));
                // The links temp table is created in the same batch as the procedure call and
                // dropped at its end, so it exists only for that execution.
                string tempCreation = PrepareTempTableSql("#TEMP_SELECT_ANALITIC", "LINK int", links);
                // Objects whose class code is one of the four listed classes go to
                // DOC_ANALITIC_SELECT_CREDIT; every other class goes to DOC_ANALITIC_SELECT. Both
                // receive the temp table name and the escaped code.
                cmd = string.Format(
                    "{0}" +
                    " IF dbo.obj_class_code('{2}') <> 'DOCUMENT_GZ_CLASS'" +
                    " AND dbo.obj_class_code('{2}') <> 'DOCUMENT_RRO_CLASS'" +
                    " AND dbo.obj_class_code('{2}') <> 'DOCUMENT_CREDIT_CLASS'" +
                    " AND dbo.obj_class_code('{2}') <> 'DOCUMENT_BUDGET_CLASS'" +
                    " exec DOC_ANALITIC_SELECT {1}, '{2}'" +
                    " ELSE exec DOC_ANALITIC_SELECT_CREDIT {1}, '{2}'", 
                    tempCreation, "#TEMP_SELECT_ANALITIC", EscapeSql(docCode));
                cmd += string.Format(" DROP TABLE {0}", "#TEMP_SELECT_ANALITIC");

                DataSet res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(res), true);

            }
            catch (SqlException ex)
            {
                Logger.Error(string.Format("SqlException получения аналитических признаков [{0}] {1}", cmd, Utils.GetConnParams(connectionString)), ex);
                // For a SqlException with state 1 and class 16 the server text is also returned in
                // the third argument, which every other error leaves empty.
                if (ex.State == 1 && ex.Class == 16)
                {
                    return new ServerQueryResult(null, false, ex.Message, ex.Message);
                }
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения аналитических признаков [{0}] {1}", cmd, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Сохраняет значения аналитических признаков из указанных документов
        /// </summary>
        public static ServerQueryResult SetDocsAnaliticSigns(string connectionString, string docCode, string[] links, string[][] checks)
        {
            try
            {
                Logger.Debug(string.Format("Сохраняем значения аналитических признаков [{0}, {1}]", docCode, Utils.GetConnParams(connectionString)));
                // Two temp tables are built: one with the document links, one with checked and
                // NOTE columns, so each entry of checks must hold two numeric strings.
                string tempCreationLinks = PrepareTempTableSql("#TEMP_SELECT_LINKS", "LINK int", links);
                var fields = new[] { "checked int", "NOTE int" };
                string tempCreationChecks = PrepareTempTableSql("#TEMP_SELECT_CHECKS", fields, checks);
                // The same class test as in GetDocsAnaliticSigns selects the ordinary or the
                // credit save procedure, which receives the links table, the code and the checks
                // table.
                string cmd = string.Format(
                    "{0} {1}" +
                    " IF dbo.obj_class_code('{3}') <> 'DOCUMENT_GZ_CLASS'" +
                    " AND dbo.obj_class_code('{3}') <> 'DOCUMENT_RRO_CLASS'" +
                    " AND dbo.obj_class_code('{3}') <> 'DOCUMENT_CREDIT_CLASS'" +
                    " AND dbo.obj_class_code('{3}') <> 'DOCUMENT_BUDGET_CLASS' " +
                    " exec DOC_ANALITIC_SAVE  {2}, '{3}', {4}" +
                    " ELSE exec DOC_ANALITIC_SAVE_CREDIT  {2}, '{3}', {4}",
                    tempCreationLinks, tempCreationChecks, "#TEMP_SELECT_LINKS", EscapeSql(docCode), "#TEMP_SELECT_CHECKS");
                // Both temp tables are dropped at the end of the same batch.
                cmd += string.Format(" DROP TABLE {0} DROP TABLE {1}", "#TEMP_SELECT_LINKS", "#TEMP_SELECT_CHECKS");

                SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(null, true, "", "");
            }
            catch (SqlException ex)
            {
                // Messages of the form #MSG#text#... are split on '#': "#MSG#Closed period#x"
                // gives "", "MSG", "Closed period", "x", and entry 2 becomes the text returned to
                // the client. The prefix guarantees at least three parts.
                if (ex.State == 1 && ex.Class == 16 && ex.Message.StartsWith("#MSG#"))
                {
                    var messageParts = ex.Message.Split('#');
                    Logger.Error(string.Format("Ошибка сохранения аналитических признаков. {0}", Utils.GetConnParams(connectionString)), ex);
                    return new ServerQueryResult(null, false, messageParts[2], ex.Message);
                }
                Logger.Error(string.Format("Ошибка сохранения аналитических признаков. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка сохранения аналитических признаков. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Автоматически задает значения аналитических признаков из указанных документов
        /// </summary>
        public static ServerQueryResult AutoSetDocsAnaliticSigns(string connectionString, string[] docLinks, bool undoMode)
        {
            var cmd = "";
            try
            {
                Logger.Debug(string.Format("Проставляем автоматически значения аналитических признаков {0}, {1}", string.Join(",", docLinks), Utils.GetConnParams(connectionString) ));
                // The links temp table is created in the same batch immediately before the
                // procedure, which is called without any table name argument.
                var tempCreationLinks = PrepareTempTableSql("#TABLE_FOR_AUTOMAT", "LINK int", docLinks);
                // undoMode chooses P_UNDO_ANALITIC; otherwise P_SETAUTO runs with the
                // AUTOMAT_ANALITIC argument.
                cmd += tempCreationLinks + (undoMode ? " exec P_UNDO_ANALITIC " : " exec P_SETAUTO 'AUTOMAT_ANALITIC' ");
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка автоматической простановки аналитических признаков [{0}] {1}", cmd, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Loads the links into a temp table and calls web_temp_collection with the given mode and
        /// that table name; any error is logged and reported to the caller as null.
        /// </summary>
        private static DataSet WebTempCollection(string connectionString, string[] links, int mode)
        {
            var cmd = "";
            try
            {
                cmd = PrepareTempTableSql("#iia_temp_link_table", "LINK int", links);
                cmd += string.Format(" exec web_temp_collection @nMode = {0}, @cTable = '{1}'", mode, "#iia_temp_link_table");
                return SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка сброса аналитических признаков [{0}] {1}", cmd, Utils.GetConnParams(connectionString)), ex);
            }

            return null;
        }

        /// <summary>
        /// Сбрасывает значения аналитических признаков из указанных документов
        /// </summary>
        public static ServerQueryResult ResetDocsAnaliticSigns(string connectionString, string[] docLinks)
        {
            Logger.Debug(string.Format("Сбрасываем значения аналитических признаков {0}, {1}", string.Join(",", docLinks), Utils.GetConnParams(connectionString)));
            // Success depends only on whether the batch returned a DataSet; its contents are not
            // passed back.
            DataSet ds = WebTempCollection(connectionString, docLinks, 1);
            return ds != null
                    ? new ServerQueryResult(null, true, "", "")
                    : new ServerQueryResult(null, false, "", "");
        }

        /// <summary>
        /// Returns true if we use signing
        /// </summary>
        public static ServerQueryResult IsUseSigning(string connectionString)
        {
            try
            {
                // The setting value is turned into text, trimmed, and counts as enabled when it
                // begins with "1": " 1" gives true, while "0" or NULL, which becomes an empty
                // string, gives false.
                var result = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "select dbo.get_val('NASTR_USE_EDS','CASE_VALUE',NULL)", Utils.ExtSqlCmdTimeout(connectionString));
                var val = result.Tables[0].Rows[0][0].ToString();
                // The flag itself is the payload, without serialization or compression.
                return new ServerQueryResult(val.Trim().StartsWith("1"), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка проверки использования подписывания первички. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        ///<summary>
        /// Готовит проставление доп.атрибутов печатной формы.
        ///</summary>
        ///<param name="connectionString">Строка соединения 1c</param>
        ///<param name="corrLink">Линк корреспонденции</param>
        ///<returns>ServerQueryResult с таблицей атрибутов</returns>
        public static ServerQueryResult SetAddAttr(string connectionString, string corrLink)
        {
            try
            {
                // One row with seven columns. Four values come from s_corr_app for the given
                // correspondent, trimmed on the left and cut to 254 characters. The other three
                // come from user-maker settings. A missing record yields NULL in its column, while
                // more than one matching record makes the server reject the subquery.
                string cmd = "select " +
                                     "(select left(ltrim(value), 254) from s_corr_app where object=dbo.obj_id('COLUMN_DICT_CORR_FIO_BOSS') and link_up= @corrLink) BOSS, " +
                                     "(select left(ltrim(value), 254) from s_corr_app where object=dbo.obj_id('COLUMN_DICT_CORR_FIO_BUH') and link_up= @corrLink) BUH_FIO, " +
                                     "(select left(ltrim(value), 254) from s_corr_app  where object=dbo.obj_id('REFERENCE_BUH_DOL') and link_up= @corrLink) BUH_DOL," +
                                     "(select left(ltrim(value), 254) from s_corr_app  where object=dbo.obj_id('REFERENCE_BOSS_DOL') and link_up= @corrLink) BOSS_DOL," +
                                     "dbo.get_val('NASTR_REPORT_USER_MAKER','CHAR_VALUE',0) ISP_FIO," +
                                     "dbo.get_val('NASTR_REPORT_USER_DOL','CHAR_VALUE',0) ISP_DOL," +
                                     "dbo.get_val('NASTR_REPORT_USER_PHONE','CHAR_VALUE',0) ISP_PHONE";

                var result = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString), new SqlParameter("@corrLink", corrLink));
                // An empty result still counts as success, just without a payload.
                if (result == null || result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, true);
                }

                return new ServerQueryResult(Misc.SerializeAndCompress(result.Tables[0]), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения данных. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult SaveExecDoc(string connectionString, string docCode, string query)
        {
            
            try
            {
                var timeout  = Utils.ExtSqlCmdTimeout(connectionString);
                // The save batch for the document code is read from its EXECUTE_SQL_OBJECTS
                // setting; only the VALUE column of the first row is used.
                var res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, string.Format("exec get_val_1 '{0}', 'EXECUTE_SQL_OBJECTS', null", EscapeSql(docCode)), timeout);
                docCode = null;
                string saveDocText = "";
                if(res.Tables[0].Rows.Count>0)
                    saveDocText = res.Tables[0].Rows[0]["VALUE"].ToString();
                // A missing or empty setting is a failure, with the same message in both text
                // slots.
                if(Misc.IsStringEmpty(saveDocText))
                {
                    Logger.Error(string.Format("Не определен метод сохранения первчиного образа.{0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "Не определен метод сохранения первчиного образа.", "Не определен метод сохранения первчиного образа.");
                }
                // The caller's query and the stored save text are joined with a space and run as
                // one batch, whose result is rendered to HTML.
                res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query + " " + saveDocText, timeout);
                HTMLReportData htmlReportData = HTMLReport.GetHtmlCode(res, connectionString);

                return new ServerQueryResult(Misc.SerializeAndCompress(htmlReportData.HTMLCode), true);
            }
            catch (Exception ex)
            {
                
                Logger.Error(string.Format("Ошибка сохранения первичного образа. {0}", Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Возвращает имя объекта
        /// </summary>
        public static ServerQueryResult GetObjectName(string connectionString, string code)
        {
            try
            {
                // Reuses GetObjectProperties, so the two locally built codes return their fixed
                // names; a null set or one without a NAME column gives an empty name that still
                // counts as success.
                var dataset = GetObjectProperties(connectionString, code);
                var result = "";
                if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0 && dataset.Tables[0].Columns.IndexOf("NAME") >= 0)
                {
                    result = dataset.Tables[0].Rows[0]["NAME"].ToString();
                }

                return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения имени объекта. {0}", Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Возвращает флаги первичного документа
        /// </summary>
        public static ServerQueryResult GetObjectFlags(string connectionString, string code, string link)
        {
            try
            {
                // The flags and reason come back as output variables and are selected at the end
                // of the batch. Tables[0] holds that select only when DOC_EDIT_FLAGS produces no
                // result set of its own. A flag left NULL comes back as an empty string.
                var cmd = string.Format("declare @p3 int declare @reason varchar(100) set @p3=NULL exec DOC_EDIT_FLAGS @ObjCode='{0}',@link=@link,@bFlags=@p3 output,@cReason=@reason output select @p3,@reason", EscapeSql(code));
                var flags = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString), new SqlParameter("@link", link));
                // The flags go into the first argument as plain text, and the reason goes into the
                // third argument.
                return new ServerQueryResult(flags.Tables[0].Rows[0][0].ToString(), true, flags.Tables[0].Rows[0][1].ToString(), null);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения имени объекта. {0}", Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Вовращает код поиска по коду программного объекта и конечному документу
        /// </summary>
        public static ServerQueryResult GetSearchSettings(string connectionString, string cSearchCode, string cObjCode)
        {
            try
            {
                // cSearchCode is sent as @ObjCode and cObjCode as @DocCode, with the function
                // property fixed to CONTROL_DICT_METHOD.
                string q =
                    string.Format("exec dbo.SEARCH_SETTINGS_SELECT @ObjCode='{0}', @AutoCode=default,@DocCode='{1}', @funcProp = 'CONTROL_DICT_METHOD'", EscapeSql(cSearchCode), EscapeSql(cObjCode));
                DataSet rs = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, q, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(rs), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения настроек поиска. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult GetBreakReason(string connectionString, string docCode, string[] links)
        {
            try
            {
                // The links go into a temp table that EXECUTE_SERVICE_MODES receives by name
                // together with the VIEW_FAILED mode code; its output is rendered to HTML.
                string q = PrepareTempTableSql("#iia_temp_link_table", "link int", links);
                q += string.Format("\r\n exec EXECUTE_SERVICE_MODES @cDocCode = '{0}', @cModeCode = 'VIEW_FAILED', @cTable = '{1}'",
                                   EscapeSql(docCode), "#iia_temp_link_table");
                DataSet rs = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, q, Utils.ExtSqlCmdTimeout(connectionString));

                var htmlReportData = HTMLReport.GetHtmlCode(rs, connectionString);
                return new ServerQueryResult(Misc.SerializeAndCompress(htmlReportData.HTMLCode), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения причин браковки. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult SetBreakReason(string connectionString, string[] links, string reason)
        {
            try
            {
                // WebTempCollection has no text argument, so this batch is built here: mode 2 is
                // sent with the escaped reason in @cText, and the result is rendered to HTML.
                string q = PrepareTempTableSql("#temptable", "link int", links);
                q += string.Format("\r\n EXEC [dbo].[web_temp_collection] @nMode=2, @cTable='{0}', @cText='{1}'",
                                   "#temptable", EscapeSql(reason));
                DataSet rs = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, q, Utils.ExtSqlCmdTimeout(connectionString));

                var htmlReportData = HTMLReport.GetHtmlCode(rs, connectionString);
                return new ServerQueryResult(Misc.SerializeAndCompress(htmlReportData.HTMLCode), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка задания причин браковки. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult GetRBSAccount(string connectionString, string nCorr, string nAcc, string objectCode)
        {
            try
            {
                // The function receives the constant 3, the escaped object code and the account
                // and correspondent as parameters.
                string q = "select * from dbo.getRBSaccount(" + 3 + ", '" + EscapeSql(objectCode) + "', @acc, @corr)";
                DataSet rs = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, q, Utils.ExtSqlCmdTimeout(connectionString),
                    new SqlParameter("@acc", nAcc), new SqlParameter("@corr", nCorr));
                return new ServerQueryResult(Misc.SerializeAndCompress(rs), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка GetRBSAccount. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult GetInitMethod(string connectionString, string objCode)
        {
            try
            {
                // The object's OBJECT_INIT_METHOD setting is returned as plain text, empty when
                // nothing comes back; NULL also becomes an empty string.
                var cmd = string.Format("select [dbo].[Get_Val]('{0}', 'OBJECT_INIT_METHOD', Null)", EscapeSql(objCode));
                var ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                string result;
                if(ds == null || ds.Tables.Count==0 || ds.Tables[0].Rows.Count == 0)
                {
                    result = "";
                }
                else
                {
                    result = ds.Tables[0].Rows[0][0].ToString();
                }

                return new ServerQueryResult(result, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка GetInitMethod. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult GetPpBoData(string connectionString, string cDate, string lnb, string corr1, string account1, string corr2, string account2)
        {
            try
            {
                // @cFields, @cFrom and @cWhere carry SQL fragments inside string literals, which
                // is why the object codes inside them have doubled quotes, as in
                // ''REFERENCE_INN_POST''.
                StringBuilder cmd = new StringBuilder("exec dbo.SELECT_DOC_7700281_CHANGES @nEditMode = 3, @nContractLink = 0, ");
                cmd.AppendFormat("@cDate= '{0}', @cNum_BO = '', @cFields = '[POST_INN] = r1a_inn.value,", EscapeSql(cDate));
                cmd.Append(" [POST_ACC] = r1a_acc.value, [POST_NAME] = r1a_corrname.value', @cFrom = 'REM2 r20 ");
                cmd.Append("left join rem1_app r1a_inn on r1a_inn.link_up=r20.link_up and r1a_inn.object=");
                cmd.Append("dbo.obj_id(''REFERENCE_INN_POST'') left join rem1_app r1a_acc on r1a_acc.link_up=");
                cmd.Append("r20.link_up and r1a_acc.object=dbo.obj_id(''REFERENCE_ACCOUNT_POST'') left join rem1_app ");
                cmd.Append(" r1a_corrname on r1a_corrname.link_up=r20.link_up and r1a_corrname.object=");
                // lnb goes through long.Parse before it is inlined, so non-numeric input fails
                // before the batch is sent.
                cmd.AppendFormat("dbo.obj_id(''REFERENCE_NAME_POST'')', @cWhere = 'r2.link = {0} and r2.link = r20.link',", long.Parse(lnb));
                cmd.Append(" @dep=default,@div=default,@tgt=default,@exp=default,@item=default,@add_bk=default,@lcl=default,@Corr1=");
                // The two correspondent and account pairs are passed as parameters rather than
                // inlined.
                cmd.Append("@corr1,@Account1=@account1,@Corr2=@corr2,@Account2=@account2");

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd.ToString(), Utils.ExtSqlCmdTimeout(connectionString),
                    new SqlParameter("@corr1", corr1), new SqlParameter("@account1", account1), new SqlParameter("@corr2", corr2), new SqlParameter("@account2", account2));
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка GetPpBoData. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult GetBoData(string connectionString, string cDate, string linkBo)
        {
            try
            {
                // Same procedure as GetPpBoData, with empty field and from fragments and a filter
                // on the parsed document link.
                string cmd = string.Format("exec dbo.SELECT_DOC_7700281_CHANGES @nEditMode = 3, @nContractLink = 0, @cDate= '{0}', @cNum_BO = '', @cFields = '', @cFrom = '', @cWhere = 'r2.link ={1}'", EscapeSql(cDate), long.Parse(linkBo));
                DataSet bos = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(bos), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка GetBoData. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Получает настройки для реквизитов №11 и №12.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        public static ServerQueryResult Date_Vd_Change(string connectionString)
        {
            try
            {
                // First reads AUTO_FILL. A non-integer value, NULL included, fails, and any value
                // other than 1 is returned as {value, 0} without a second query. With 1,
                // DAYS_QUANTITY is read as well: "1" and "10" give {1, 10}.
                var cmd = "select dbo.get_val('COLUMN_EXP_ORDER_DATE_MAX', 'AUTO_FILL', 0)";
                var rs = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));

                if (rs.Tables[0].Rows.Count < 1)
                {
                    var message = "Сервис не вернул ни одного значения настройки COLUMN_EXP_ORDER_DATE_MAX.AUTO_FILL";
                    Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, message, message);
                }

                var settingValue = rs.Tables[0].Rows[0][0].ToString();
                int changeDate;
                if (!int.TryParse(settingValue, out changeDate) )
                {
                    var message = string.Format("Сервис не вернул ни одного значения настройки COLUMN_EXP_ORDER_DATE_MAX.AUTO_FILL = {0}", settingValue);
                    Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, message, message);
                }

                if (changeDate != 1)
                {
                    // The int pair is the payload itself, without serialization or compression.
                    return new ServerQueryResult(new[] { changeDate, 0 }, true);
                }
                cmd = "select dbo.get_val('COLUMN_EXP_ORDER_DATE_MAX', 'DAYS_QUANTITY', 0)";

                rs = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));

                if (rs.Tables[0].Rows.Count < 1)
                {
                    var message = "Сервис не вернул ни одного значения настройки COLUMN_EXP_ORDER_DATE_MAX.DAYS_QUANTITY";
                    Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, message, message);
                }

                settingValue = rs.Tables[0].Rows[0][0].ToString();
                int dayQty;
                if (!int.TryParse(settingValue, out dayQty) )
                {
                    var message = string.Format("Сервис вернул некорректное значения настройки COLUMN_EXP_ORDER_DATE_MAX.DAYS_QUANTITY = {0}", settingValue);
                    Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, message, message);
                }

                // Both values are parsed integers here, and the first is always 1.
                return new ServerQueryResult(new [] {changeDate, dayQty}, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка Date_Vd_Change. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult NastrCheckPostBo(string connectionString)
        {
            try
            {
                string cmd = "select [dbo].[get_val]('NASTR_CHECK_POST_BO', 'CASE_VALUE', 0) as VALUE";
                DataSet rs = SqlHelper.ExecuteDataset(
                    connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));

                // An empty result is reported as a failure, with the message in both text slots.
                if (rs.Tables[0].Rows.Count == 0)
                {
                    string message = "Сервис не вернул ни единого значения настройки NASTR_CHECK_POST_BO";
                    Logger.Error(string.Format("{0}. {1}", message, Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, message, message);
                }
                var val = rs.Tables[0].Rows[0]["VALUE"].ToString();
                // The flag is inverted: "1" gives false, while "0" or NULL, as an empty string,
                // gives true. The value is not trimmed, so " 1" also gives true.
                return new ServerQueryResult(!val.StartsWith("1", StringComparison.InvariantCultureIgnoreCase), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка NastrCheckPostBo. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        public static ServerQueryResult GetAutoNumNastr(string connectionString, string cObj, string cProp)
        {
            try
            {
                // The success flag just tells whether the setting came back non-null.
                var result = SqlCommon.GetUserObjectPropertyValue(connectionString, cObj, cProp);
                return new ServerQueryResult(result, result!=null);
            }
            catch (Exception ex)
            {
                var message = "Ошибка получения настройки для AutoNumNastr.";
                Logger.Error(string.Format("{0} {1}", message, Utils.GetConnParams(connectionString)),ex);
                return new ServerQueryResult(null, false, "", string.Format("{0} {1}", message, ex.Message));
            }
        }

        /// <summary>
        /// Заполняет документ и возвращает DataSetSInvoice
        /// </summary>
        /// <param name="connectionString">строка поключения</param>
        /// <param name="docLink">линк документа</param>
        /// <param name="objCode">код объекта</param>
        /// <param name="cMode">режим</param>
        /// <param name="callParams">массив значений параметров для которых вызываем. Нулевой элемент -- значения</param>
        public static ServerQueryResult BindDSSV(string connectionString, string docLink, string objCode, string cMode, object[][] callParams)
        {
            // The RID is created before the try so the catch can delete the same SYS_VALUES rows.
            string rid = Guid.NewGuid().ToString();
            try
            {
                if (callParams == null)
                {
                    throw new Exception("Не указаны параметры вызова");
                }

                StringBuilder pars = new StringBuilder("");
                var parameters = new List<SqlParameter>();
                // Each entry holds a code in [0], escaped and inlined, and a value in [1], sent as
                // a parameter. Parameters are numbered from the list count: {{"A",5},{"B",7}} give
                // rows 'A' with @int0 = "5" and 'B' with @int1 = "7". An entry shorter than two
                // elements throws.
                foreach (var param in callParams)
                {
                    pars.AppendFormat("insert dbo.SYS_VALUES (rid,code,int) select '{0}','{1}', @int{2}\r\n", rid, EscapeSql(Convert.ToString(param[0])), parameters.Count);
                    parameters.Add(new SqlParameter("@int" + parameters.Count, Convert.ToString(param[1])));
                }
                pars.AppendFormat("exec DOC_ALL_MODE_EXEC @nLink = @link,@cObjCode = @objCode, @cMode = @mode, @RID ='{0}'", rid);
                parameters.Add(new SqlParameter("@link", docLink));
                // The object code and mode may arrive as quoted literals; LiteralValue removes the
                // quotes before they are bound as parameters.
                parameters.Add(new SqlParameter("@objCode", LiteralValue(objCode)));
                parameters.Add(new SqlParameter("@mode", LiteralValue(cMode)));

                var res = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, pars.ToString(), Utils.ExtSqlCmdTimeout(connectionString), parameters.ToArray());
                // The SYS_VALUES rows are keyed by the RID, so a separate command can delete them
                // after the main batch.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("exec dbo.SYS_VALUES_DELETE @RID='{0}'", rid), Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(res), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка BindDSSV. {0}", Utils.GetConnParams(connectionString)), ex);
                // On failure the same RID rows are deleted before the error result is returned.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, string.Format("exec dbo.SYS_VALUES_DELETE @RID='{0}'", rid), Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
    }
}
