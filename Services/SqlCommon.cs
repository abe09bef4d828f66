/*
 * Wraps SqlHelper calls so that database work reports failure through return values and the log
 * rather than through exceptions. Most methods come in two forms. One takes a connection string
 * and lets SqlHelper open its own connection; the other takes an already open SqlConnection that
 * the caller keeps owning and closing. The byte[] overloads first unpack the command text with
 * ms.UnPackData and then delegate. Results come back as strings, booleans or ServerQueryResult
 * objects, and DataSets are serialized and compressed by ms.SerializeAndCompress. ExecuteScripts
 * is the one method that rethrows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using VALSANO.Web.SmartBudget.KSPrimary;
using ms = VALSANO.Web.SmartBudget.KSPrimary.Misc;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class SqlCommon
    {
        #region GetScalar
        /// <summary>
        /// Opens its own connection, delegates to the SqlConnection overload, then closes the
        /// connection. Any failure is logged and yields null, so null covers errors as well as
        /// empty results.
        /// </summary>
        public static string GetScalar(string connectionString, string strComm, params SqlParameter[] parameters)
        {
            SqlConnection conn = null;
            try
            {

                conn = new SqlConnection(connectionString);
                conn.Open();
                var result = SqlCommon.GetScalar(conn, strComm, parameters);
                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                // The inner overload catches its own errors, so this mainly covers a bad
                // connection string or a failed Open.
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
                Logger.Error("Ошибка GetScalar " + Utils.GetConnParams(connectionString), ex);

            }
            return null;
        }

        /// <summary>
        /// Runs strComm as text on the given open connection and returns the first column of the
        /// first row as a string. The connection's ConnectionTimeout is passed as the command
        /// timeout here, whereas the other methods use Utils.ExtSqlCmdTimeout.
        /// </summary>
        public static string GetScalar(SqlConnection conn, string strComm, params SqlParameter[] parameters)
        {
            object res = null;
            try
            {
                res = SqlHelper.ExecuteScalar(conn, CommandType.Text, strComm, conn.ConnectionTimeout, parameters);
            }
            catch (SqlException sqlEx)
            {
                // A SqlException is logged and falls through with res still null, so the caller
                // gets null just as for an empty result.
                Logger.Error(Utils.GetConnParams(conn.ConnectionString), sqlEx);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("{0} {1}", strComm, Utils.GetConnParams(conn.ConnectionString)), ex);
                return null;
            }
            // A null result is logged at debug level together with the command text before null is
            // returned.
            if (res == null)
            {
                Logger.Debug("При попытке получить значение с SQL сервера получена пустая строка.  " + Utils.GetConnParams(conn.ConnectionString));
                Logger.Debug(String.Format("{0} {1}", strComm, Utils.GetConnParams(conn.ConnectionString)));
            }
            if (res == null)
                return null;
            return res.ToString();
        }
        #endregion
        #region Выполнение неитерируемой команды
        /// <summary>
        /// Выполнение неитерируемой команды
        /// </summary>
        /// <param name="sc">Ссылка на активный класс сетевого соединения с СУБД.</param>
        /// <param name="command">строка sql</param>
        /// <returns>результат выполнения</returns>
        public static ServerQueryResult ExecNonQuery(SqlConnection sc, String command, params SqlParameter[] parameters)
        {
            try
            {
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, command, Utils.ExtSqlCmdTimeout(sc.ConnectionString), parameters);
                return new ServerQueryResult(null, true);
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(Utils.GetConnParams(sc.ConnectionString), sqlEx);
                return new ServerQueryResult(null, false, "", sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}", command, Utils.GetConnParams(sc.ConnectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        /// <summary>
        /// Выполнение неитерируемой команды
        /// </summary>
        /// <param name="connectionString">строка соединения</param>
        /// <param name="command">строка sql</param>
        /// <returns>результат выполнения</returns>
        public static ServerQueryResult ExecNonQuery(string connectionString, string command, params SqlParameter[] parameters)
        {
            try
            {
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, command, Utils.ExtSqlCmdTimeout(connectionString), parameters);
                return new ServerQueryResult(null, true);
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(Utils.GetConnParams(connectionString), sqlEx);
                return new ServerQueryResult(null, false, "", sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}", command, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        /// <summary>
        /// Выполнение неитерируемой команды
        /// </summary>
        /// <param name="connectionString">строка соединения</param>
        /// <param name="cmd">упакованная строка sql</param>
        /// <returns>результат выполнения</returns>
        public static ServerQueryResult ExecNonQuery(string connectionString, byte[] cmd)
        {
            String comm = "";
            try
            {
                // If unpacking throws, comm is still empty, so the log line shows no command text.
                comm = ms.UnPackData<String>(cmd);
                return ExecNonQuery(connectionString, comm);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}", comm, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        #endregion

        #region gets
        /// <summary>
        /// Выполняет выборку DataSet
        /// </summary>
        /// <param name="connectionString">Строка соединения с сервером СУБД.</param>
        /// <param name="commandText">Sql код.</param>
        /// <returns>Массив байт упакованый стандартными средствами упаковки.</returns>
        public static ServerQueryResult ExecutePackedDataSet(string connectionString, string commandText)
        {
            try
            {
                Logger.Debug(String.Format("Получение выборки [{0}], [{1}]", Utils.GetConnParams(connectionString), commandText));
                DataSet sqlDs = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, commandText, Utils.ExtSqlCmdTimeout(connectionString));
                if (sqlDs == null)
                    throw new Exception("Не инициализирован dataSet, полученный от сервера");

                Logger.Debug("Упаковываем выборку.  " + Utils.GetConnParams(connectionString));

                // HTMLReport failures are logged and swallowed, so the packed DataSet is still
                // returned. The return value of GetHtmlCode is not kept.
                try
                {
                    HTMLReport.GetHtmlCode(sqlDs, connectionString);
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка HTMLReport в ExecutePackedDataSet.", ex);
                }
                // Errors from serializing or compressing reach the outer handlers and become a
                // failed result carrying the exception message.
                return new ServerQueryResult(ms.SerializeAndCompress(sqlDs), true);
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(String.Format("SqlException [{0}], [{1}]", Utils.GetConnParams(connectionString), commandText), sqlEx);
                return new ServerQueryResult(null, false, "", sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка при упаковке выборки [{0}], [{1}]", Utils.GetConnParams(connectionString), commandText), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        /// <summary>
        /// Выполняет выборку упакованного DataSet
        /// </summary>
        /// <param name="connectionString">Строка соединения с сервером СУБД.</param>
        /// <param name="cmd">Упакованый Sql код.</param>
        /// <returns>Массив байт упакованый стандартными средствами упаковки.</returns>
        public static ServerQueryResult ExecutePackedDS(string connectionString, byte[] cmd)
        {
            String comm = "";
            try
            {
                comm = ms.UnPackData<String>(cmd);
                return ExecutePackedDataSet(connectionString, comm);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка выполнения запроса. {0} {1}", comm, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        #endregion
        #region User Object Property
        /// <summary>
        ///  Получает пользовательское свойство объекта
        /// </summary>
        /// <param name="connectionString">строка соединения</param>
        /// <param name="aObject">объект</param>
        /// <param name="objectField">поле объекта</param>
        /// <returns>значение пользовательского свойства объекта</returns>
        public static string GetUserObjectPropertyValue(string connectionString, string aObject, string objectField)
        {
            string cmd = String.Format("select dbo.get_val('{0}','{1}', 0)", EscapeSqlLiteral(aObject), EscapeSqlLiteral(objectField));
            try
            {
                object value = SqlHelper.ExecuteScalar(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                return value != null ? value.ToString() : null;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(connectionString), cmd), ex);
                return null;
            }
        }

        /// <summary>
        ///  Получает пользовательское свойство объекта
        /// </summary>
        /// <param name="sc">ссылка на активный класс сетевого соединения с СУБД.</param>
        /// <param name="aObject">объект</param>
        /// <param name="objectField">поле объекта</param>
        /// <returns>значение пользовательского свойства объекта</returns>
        public static string GetUserObjectPropertyValue(SqlConnection sc, string aObject, string objectField)
        {
            string cmd = String.Format("select dbo.get_val('{0}','{1}', 0)", EscapeSqlLiteral(aObject), EscapeSqlLiteral(objectField));
            try
            {
                object value = SqlHelper.ExecuteScalar(sc, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(sc.ConnectionString));
                return value != null ? value.ToString() : null;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(sc.ConnectionString), cmd), ex);
                return null;
            }
        }
        #endregion

        #region Присвоение пользовательских свойств
        /// <summary>
        /// Назначение пользовательских свойств
        /// </summary>
        /// <param name="connectionString">строка соединения</param>
        /// <param name="aObject">объект</param>
        /// <param name="objectField">поле объекта</param>
        /// <param name="fieldValue">формат содержаший новое значение поля</param>
        public static bool SetObjectPropertyValue(string connectionString, string aObject, string objectField, string fieldValue)
        {
            string cmd = String.Format("set_val '{0}', '{1}', 0, '{2}'", EscapeSqlLiteral(aObject), EscapeSqlLiteral(objectField), fieldValue.Replace("'", "''"));
            try
            {
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, cmd, Utils.ExtSqlCmdTimeout(connectionString));
                return true;
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(connectionString), cmd), sqlEx);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("{0} {1}", Utils.GetConnParams(connectionString), cmd), ex);
            }
            return false;
        }

        /// <summary>
        /// Экранирование кавычек в строковом литерале SQL
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles single quotes so the value stays inside its T-SQL string literal. Null stays
            // null, which String.Format then renders as the empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
        #region Выполняет набор команд
        /// <summary>
        /// Выполняет набор команд
        /// </summary>
        /// <param name="sqlConnection">Класс-контроллер соединения</param>
        /// <param name="scripts">набор команд</param>
        /// <returns>выполнены ли команды успешно</returns>
        public static bool ExecuteScripts(SqlConnection sqlConnection, string[] scripts)
        {
            try
            {
                for (int i = 0; i < scripts.Length; i++)
                {
                    SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, scripts[i], Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString));
                }
                return true;
            }
            catch (SqlException sqlEx)
            {
                Logger.Error("Ошибка при выполнении группы SQL команд. " + Utils.GetConnParams(sqlConnection.ConnectionString), sqlEx);
                throw;
            }
        }
        #endregion

        #region ExecutePackedDataSet
        /// <summary>
        /// Выполняет выборку DataSet
        /// </summary>
        /// <param name="sc">Ссылка на активный класс сетевого соединения с СУБД.</param>
        /// <param name="commandText">Sql код.</param>
        /// <returns>Массив байт упакованый стандартными средствами упаковки.</returns>
        public static ServerQueryResult ExecutePackedDataSet(SqlConnection sc, string commandText)
        {
            try
            {
                Logger.Debug(String.Format("Получение выборки [{0}], [{1}]", Utils.GetConnParams(sc.ConnectionString), commandText));
                DataSet sqlDs = SqlHelper.ExecuteDataset(sc, CommandType.Text, commandText, Utils.ExtSqlCmdTimeout(sc.ConnectionString));
                if (sqlDs == null)
                    throw new Exception("Не инициализирован dataSet, полученный от сервера");
                Logger.Debug("Упаковываем выборку.  " + Utils.GetConnParams(sc.ConnectionString));
                try
                {
                    HTMLReport.GetHtmlCode(sqlDs, sc.ConnectionString);
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка HTMLReport в ExecutePackedDataSet.", ex);
                }
                return new ServerQueryResult(ms.SerializeAndCompress(sqlDs), true);
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(String.Format("SqlException [{0}], [{1}]", Utils.GetConnParams(sc.ConnectionString), commandText), sqlEx);
                return new ServerQueryResult(null, false, "", sqlEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Ошибка при упаковке выборки [{0}], [{1}]", Utils.GetConnParams(sc.ConnectionString), commandText), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }
        #endregion

        #region General
        /// <summary>
        /// Возвращает детализированное сообщение ошибки при SqlException. 
        /// Предназначен для использования при анализе аварий
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string DetailedSqlExceptionMessage(SqlException ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex", "Передано не инициализированное значение SqlException");
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < ex.Errors.Count; i++)
            {
                SqlError sqlError = ex.Errors[i];
                stringBuilder.AppendFormat("[Message: {0}, Procedure: {1}, LineNumber: {2}]", sqlError.Message, sqlError.Procedure, sqlError.LineNumber);
            }
            return stringBuilder.ToString();
        }
        #endregion General
    }
}
