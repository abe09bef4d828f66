/*
 * Reads the digital-signature settings, collects existing signatures and the texts to sign for a
 * set of document links, stores and deletes signatures, and checks signing levels, all through SQL
 * text or stored procedures run by SqlHelper. Most public methods catch exceptions, log them with
 * the connection parameters and return a failure result instead of throwing. GetSignatures and
 * DeleteSignatures both register their links in dbo.SYS_LINK under a fresh GUID (the RID). Server
 * procedures then read the links by that RID, and SYS_LINK_DELETE removes the batch afterwards.
 * Codes, certificates and paths placed into SQL literals pass through EscapeSqlText, and link or
 * count values pass through ToSqlNumber.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data; // Microsoft Data Access Application Block for .NET (DAAB)
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Сервис, предназначенный для работы со ЭЦП
    /// </summary>
    public static class CryptoService
    {
        /// <summary>
        /// Reads three user object properties and joins them with "$" in a fixed order: certificate
        /// id, then provider (the text before the first "#"), then certificate filter as "OID=...".
        /// For example, "abc", "75#name" and "1.2.3" give "abc$75$OID=1.2.3". A missing id or
        /// provider ends the call with a failure, while a missing filter is only logged and the
        /// string is still returned.
        /// </summary>
        public static ServerQueryResult GetCryptoSettings(string connectionString)
        {
            try
            {
                Logger.Debug(String.Format("Запрос крипто-настроек {0}", Utils.GetConnParams(connectionString)));

                // The array index decides the position of each value in the "$"-joined output: 0
                // is the certificate id, 1 the provider and 2 the filter.
                String[] _CryptoSets = new String[3];
                //.значение [(s_objects_prop.code='NASTR_EDS_KEYID')].[CHAR_VALUE]
                _CryptoSets[0] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_EDS_KEYID", "CHAR_VALUE");
                if (_CryptoSets[0] == null)
                {
                    // "Ошибка при получении настройки - идентификатора сертификата"
                    Logger.Error(String.Format("Ошибка при получении настройки - идентификатора сертификата. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult( null, false, "Ошибка при получении настройки - идентификатора сертификата", "Ошибка при получении настройки - идентификатора сертификата");
                }

                //.значение [(s_objects_prop.code='NASTR_ALGO_CRYPT')].[CASE_VALUE]
                _CryptoSets[1] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_ALGO_CRYPT", "CASE_VALUE");
                if (_CryptoSets[1] == null)
                {
                    // Ошибка при получении настройки - крипто-провайдер
                    Logger.Error(String.Format("Ошибка при получении настройки - крипто-провайдер. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult( null, false, "Ошибка при получении настройки - крипто-провайдер", "Ошибка при получении настройки - крипто-провайдер");
                }

                // Keeps only the part before the first "#", so "75#name" becomes "75". If there is
                // no "#", IndexOf returns -1 and Substring throws ArgumentOutOfRangeException,
                // which the catch below turns into a failure result.
                _CryptoSets[1] = _CryptoSets[1].Substring(0, _CryptoSets[1].IndexOf("#"));

                //.значение [(s_objects_prop.code='NASTR_EDS_OID')].[CHAR_VALUE]
                _CryptoSets[2] = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_EDS_OID", "CHAR_VALUE");
                // Unlike the two settings above, a null filter does not stop the method; the
                // result is still built and returned as success.
                if (_CryptoSets[2] == null)
                {
                    // Ошибка при получении настройки - фильтр сертификатов
                    Logger.Error(String.Format("Ошибка при получении настройки - фильтр сертификатов. {0}", Utils.GetConnParams(connectionString)));
                }
                // Only a non-empty filter gets the "OID=" prefix, so an empty value is not turned
                // into a bare "OID=".
                if (!Misc.IsStringEmpty(_CryptoSets[2]))
                {
                    _CryptoSets[2] = String.Format("OID={0}", _CryptoSets[2]);
                }
                

                Logger.Debug(String.Format("Возвращаем крипто-настройки [{0}, {1}, {2}]  {3}", _CryptoSets[0], _CryptoSets[1], _CryptoSets[2], Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(String.Join("$", _CryptoSets), true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка получения криптонастроек. {0}", Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult( null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Builds a DataSet named "SignInfo" holding two tables: the existing signatures for the
        /// links and the strings to sign. The steps all run on one open connection in this order:
        /// register the links under a new RID and in the session temp table #linksTable, read the
        /// signature info through #linksTable, read the strings to sign through the RID, then
        /// delete the RID batch. The finished DataSet is serialized and compressed in a separate
        /// try, so packing errors are logged apart from query errors.
        /// </summary>
        public static ServerQueryResult GetSignatures(string connectionStr, string documentCode, string[] documentLinks)
        {
            SqlConnection connection = null;
            DataSet result = new DataSet("SignInfo");
            // Starts as an empty string so the finally block can format its cleanup command even
            // if an exception occurs before a GUID is assigned.
            String RID = "";
            try
            {
                Logger.Debug(String.Format("Получение информации об имеющихся ЭЦП. {0}", Utils.GetConnParams(connectionStr)));
                // A null or empty link list is rejected before any connection is opened, so
                // nothing needs cleaning up on this path.
                if (documentLinks == null || documentLinks.Length == 0)
                {
                    Logger.Warn(String.Format("Не переданы линки документов [{0}]. {1}", documentLinks, Utils.GetConnParams(connectionStr)));
                    return new ServerQueryResult(null, false, "", "Не переданы линки документов.");
                }

                connection = new SqlConnection(connectionStr);
                connection.Open();

                //создаем идентификатор временной таблицы
                RID = Guid.NewGuid().ToString();
                ClearSysLink(connection, RID);
                // A name starting with "#" makes SQL Server create a local temporary table, which
                // only this connection's session can see. GetSignInfo must therefore use the same
                // open connection. CreateLinksTable logs its own errors and does not rethrow, so a
                // failed insert shows up only in the following steps.
                CreateLinksTable(connection, "#linksTable", documentLinks, RID);
                documentLinks = null;//очищаем, т.к. в дальнейшем они не нужны, а это потенциально могут быть большие объемы данных
              
                DataTable signInfoDt = GetSignInfo(connection, "#linksTable", documentCode);
                // GetSignInfo returns null when the procedure gives fewer than two result sets;
                // the RID rows are removed before the failure is returned.
                if (signInfoDt == null)
                {
                    ClearSysLink(connection, RID);
                    Logger.Error(String.Format("Не удалось получить информацию об имеющихся подписях. {0}", Utils.GetConnParams(connectionStr)));
                    // Closing here means the finally block sees a closed connection and does not
                    // run SYS_LINK_DELETE a second time.
                    connection.Close();
                    return new ServerQueryResult(null, false, "", "Не удалось получить информацию об имеющихся подписях.");
                }

                result.Tables.Add(signInfoDt);
                signInfoDt = null;//очищаем, т.к. в дальнейшем она не нужна, а это потенциально может быть большая таблица

                // GetSignStrings finds the links through the RID rows in SYS_LINK rather than
                // through #linksTable. It logs its own errors and returns null instead of
                // throwing.
                DataTable signStrings = GetSignStrings(connection, documentCode, RID);
                // The RID rows are removed before the null check, so they are cleared whether or
                // not the strings were obtained.
                ClearSysLink(connection, RID);
                connection.Close();
                if (signStrings == null)
                {
                    Logger.Error(String.Format("Не удалось получить строки для подписания. {0}", Utils.GetConnParams(connectionStr)));
                    return new ServerQueryResult(null, false, "", "Не удалось получить строки для подписания.");
                }
                result.Tables.Add(signStrings);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка получения данных подписывания. {0}", Utils.GetConnParams(connectionStr)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
            finally
            {
                //если в первом параграфе с текстом есть ошибка, коннект остается открытым, поэтому удаляем таблицу связей
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    // On the normal path the connection is already closed, so this cleanup runs
                    // only when an exception left the connection open.
                    SqlHelper.ExecuteNonQuery(connection, CommandType.Text, String.Format("exec dbo.SYS_LINK_DELETE @RID='{0}'", RID), connection.ConnectionTimeout);
                    connection.Close();
                }
            }

            try
            {
                Logger.Debug(String.Format("Упаковываем выборку c информацией об имеющихся подписях и строками для подписания. {0}", Utils.GetConnParams(connectionStr)));
                // Both tables are serialized and compressed together into a single payload.
                return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка при упаковке. {0}", Utils.GetConnParams(connectionStr)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Удаление записей в таблице переходов по identity идентификатору
        /// </summary>
        /// <param name="sqlConnection">Открытый коннект</param>
        /// <param name="rid">Идентификатор пакета записей</param>
        private static void ClearSysLink(SqlConnection sqlConnection, String rid)
        {
            // Runs on the caller's open connection, using its ConnectionTimeout as the command
            // timeout; any exception goes back to the caller.
            SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, String.Format("exec dbo.SYS_LINK_DELETE @RID='{0}'", rid), sqlConnection.ConnectionTimeout);
        }

        /// <summary>
        /// Экранирование строкового значения для подстановки в SQL-литерал
        /// </summary>
        private static String EscapeSqlText(String value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal: ab'c becomes
            // ab''c. Null stays null, and String.Format then inserts empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Целочисленное значение для подстановки в SQL (NULL, если значение не является числом)
        /// </summary>
        private static String ToSqlNumber(String value)
        {
            long number;
            // Parses with invariant culture and integer style, then re-formats the number, so only
            // digits and a sign reach the SQL. For example, " 42" becomes 42 and "-7" becomes -7.
            // Values such as "4.2", "abc", null or anything outside the long range become the
            // literal NULL.
            if (value != null && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return "NULL";
        }

        /// <summary>
        /// Получение строк с текстом для последующего подписания
        /// </summary>
        /// <param name="sqlConnection"></param>
        /// <param name="documentCode"></param>
        /// <param name="RID"></param>
        /// <returns></returns>
        private static DataTable GetSignStrings(SqlConnection sqlConnection, string documentCode, String RID)
        {
            DataSet result = null;
            // The RID is passed so the procedure reads the links registered in SYS_LINK; Mode
            // 'SIGN' asks for the texts to be signed.
            String query = String.Format("exec dbo.SIGNGETTEXT @ObjCode='{0}', @RID = '{1}', @Mode='SIGN'", EscapeSqlText(documentCode), RID);
            try
            {
                int timeout = Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString);
                result = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, query, timeout);
            }
            catch (Exception e)
            {
                // A failure is logged together with the full query text, and result stays null, so
                // the method returns null.
                Logger.Error(String.Format("Ошибка при получении выборки [{0}] со строками для подписания.  {1}", query, Utils.GetConnParams(sqlConnection.ConnectionString)), e);
            }

            if (result != null && result.Tables.Count > 0)
            {
                // The table is renamed and then copied. A DataTable can belong to only one
                // DataSet, so the detached copy can be added to the caller's DataSet.
                result.Tables[0].TableName = "SignStrings";
                return result.Tables[0].Copy();
            }

            return null;
        }


        /// <summary>
        /// Получить информацию об имеющихся ЭЦП
        /// </summary>
        /// <param name="sqlConnection"></param>
        /// <param name="tableName"></param>
        /// <param name="objCode"></param>
        /// <returns></returns>
        private static DataTable GetSignInfo(SqlConnection sqlConnection, String tableName, String objCode)
        {
            // The batch declares @P1 as an output variable, runs web_temp_collection in mode 4
            // against the temp table, and then selects @P1 as "columns". Result set 0 holds the
            // data and result set 1 holds the caption string.
            String sql = "declare @P1 varchar(8000) ";
            sql += String.Format(" exec web_temp_collection @cObjCode = '{0}', @nMode = 4, @cTable = '{1}', @cTextOut = @P1 output select @P1 as columns", EscapeSqlText(objCode), tableName);
            DataSet signInfoDs = SqlHelper.ExecuteDataset(sqlConnection, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(sqlConnection.ConnectionString));
            // Fewer than two result sets means the caption row is absent, and the caller treats
            // null as a failure.
            if(signInfoDs.Tables.Count < 2)
            {
                return null;
            }
            // The captions are separated by "&". The first part becomes the table name and the
            // later parts are applied in turn to columns 1, 2 and so on; column 0 never gets a
            // caption.
            String captions = signInfoDs.Tables[1].Rows[0]["columns"].ToString();
            String[] signCaptions = captions.Split('&');
            signInfoDs.Tables[0].TableName = signCaptions[0];

            // The loop bound is the part count when the number of caption parts after the first is
            // smaller than the column count, and the column count otherwise; j starts at 1. With
            // "Signs&Date&User" and 4 columns, the bound is 3, so column 1 gets "Date", column 2
            // gets "User", and column 3 keeps its default caption.
            for (int i = signCaptions.Length - 1 < signInfoDs.Tables[0].Columns.Count ? signCaptions.Length : signInfoDs.Tables[0].Columns.Count, j = 1; j < i; j++)
            {
                signInfoDs.Tables[0].Columns[j].Caption = signCaptions[j];
            }
            // The table is returned as a copy so that GetSignatures can add it to its own DataSet.
            return signInfoDs.Tables[0].Copy();
        }

        /// <summary>
        /// Создать временную таблицу с линками (инф. необходимая для отображения информации о подписях и подписывания строк)
        /// </summary>
        /// <param name="sqlConnection"></param>
        /// <param name="tableName"></param>
        /// <param name="links"></param>
        private static void CreateLinksTable(SqlConnection sqlConnection, String tableName, String[] links, String RID)
        {
            // Sends one batch that creates the temp table and, for each link, inserts the link
            // into the temp table and into SYS_LINK under the RID. A link that is not an integer
            // is stored as NULL in both.
            StringBuilder sql = new StringBuilder(String.Format("CREATE TABLE {0} (link int, text varchar(8000))\r\n", tableName));
            for (int i = 0; i < links.Length; i++)
            {
                sql.AppendFormat("INSERT INTO {0} (link) VALUES ({1})\r\n", tableName, ToSqlNumber(links[i]));
                sql.AppendFormat("INSERT dbo.SYS_LINK (link, rid) VALUES ({0},'{1}')\r\n", ToSqlNumber(links[i]), RID);
            }
            try
            {
                SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, sql.ToString(), sqlConnection.ConnectionTimeout);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка при создании временной таблицы с линками документов. {0}", Utils.GetConnParams(sqlConnection.ConnectionString)), e);
                // After logging, the RID rows are deleted and the error is not rethrown, so the
                // caller carries on with whatever the batch managed to create.
                SqlHelper.ExecuteNonQuery(sqlConnection, CommandType.Text, String.Format("exec dbo.SYS_LINK_DELETE @RID='{0}'", RID), sqlConnection.ConnectionTimeout);
            }
        }


        /// <summary>
        /// Установить ЭЦП документам
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="documentCode"></param>
        /// <param name="links"></param>
        /// <param name="signatures"></param>
        /// <returns></returns>
        public static SignDocumentResult SetSignatures(string connectionString, string documentCode, string[] links, string[] signatures)
        {
            SqlConnection sqlConnection = null;
            SignDocumentResult result;
            try
            {
                result = new SignDocumentResult();

                Logger.Debug(String.Format("Установка ЭЦП. [Код документа: {0}, links: {1}]  {2}", documentCode, String.Join(",", links), Utils.GetConnParams(connectionString)));

                SqlParameter pDocCode = new SqlParameter("@cDocCode", System.Data.SqlDbType.VarChar, 100);
                pDocCode.Direction = System.Data.ParameterDirection.Input;
                pDocCode.Value = documentCode;

                //create xml
                System.Xml.XmlDocument linksXml = new System.Xml.XmlDocument();
                System.Xml.XmlElement linksElem, linkElem;
                System.Xml.XmlAttribute lAtt;

                linksElem = linksXml.CreateElement("Links");

                for(int i=0; i < links.Length; i++)
                {
                    linkElem = linksXml.CreateElement("Link");
                    lAtt = linksXml.CreateAttribute("Link");
                    lAtt.Value = links[i];
                    linkElem.Attributes.Append(lAtt);

                    lAtt = linksXml.CreateAttribute("Signature");
                    lAtt.Value = signatures[i];
                    linkElem.Attributes.Append(lAtt);

                    linksElem.AppendChild(linkElem);
                }

                linksXml.AppendChild(linksElem);

                SqlParameter pLinks = new SqlParameter("@xmlLinks", System.Data.SqlDbType.Text);
                pLinks.Direction = System.Data.ParameterDirection.Input;
                // The XmlDocument has no declaration node, so OuterXml starts with <Links>. A
                // windows-1251 XML declaration is therefore added in front of it as text.
                pLinks.Value = linksXml.OuterXml.Insert(0, @"<?xml version=""1.0"" encoding=""windows-1251"" ?>");

                SqlParameter pOut = new SqlParameter("@out", System.Data.SqlDbType.VarChar, 100);
                // The @out parameter is registered as an output, but its value is not read
                // afterwards.
                pOut.Direction = System.Data.ParameterDirection.Output;

                DataSet signData = SqlHelper.ExecuteDataset(connectionString, CommandType.StoredProcedure, "web_sign_DocsSign", Utils.ExtSqlCmdTimeout(connectionString), pDocCode, pLinks, pOut);

                // S and E are preset to false and a structure error text so that both early
                // returns below carry them without further assignments.
                result.S = false;
                result.E = "Датасет возвращенный хранимкой установки ЭЦП имеет не верную структуру.";
                if (signData.Tables.Count < 1)
                {
                    Logger.Error(String.Format("Хранимка установки ЭЦП вернула DataSet.Table.Count < 1. {0}", Utils.GetConnParams(connectionString)));
                    return result;
                }

                HTMLReportData htmlCode = HTMLReport.GetHtmlCode(signData, connectionString);

                // A DataSet without protocol HTML is treated as a failure even though the
                // procedure has already run.
                if (Misc.IsStringEmpty(htmlCode.HTMLCode))
                {
                    Logger.Error(String.Format("DataSet, возвращенный хранимкой установки ЭЦП, не содержит протокола. {0}", Utils.GetConnParams(connectionString)));
                    return result;
                }

                result.S = true;
                result.E = null;

                result.H = Misc.SerializeAndCompress(htmlCode.HTMLCode);
                //чищу строку. юзер сможет ее переформировать уже в JS при отображении 
                htmlCode = null;

                // The connection is created here and handed to GetDocListData. If an exception
                // occurs before Close, the finally block closes it when it is still open.
                sqlConnection = new SqlConnection(connectionString);
                DataSet signedDocRow = DocumentService.GetDocListData(sqlConnection, documentCode, links);
                sqlConnection.Close();

                // When no document rows come back, D is left unset and the call still reports
                // success.
                if (signedDocRow != null)
                {
                    result.D = Misc.SerializeAndCompress(signedDocRow.Tables[0]);
                }

                Logger.Debug(String.Format("Документ успешно подписан. {0}", Utils.GetConnParams(connectionString)));
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка сохранения сигнатур подписывания. {0}", Utils.GetConnParams(connectionString)), e);
                // A fresh result object drops any values, such as H, that were set before the
                // exception.
                result = new SignDocumentResult();
                result.S = false;
                result.E = e.Message;
            }
            finally
            {
                if (sqlConnection != null && sqlConnection.State == ConnectionState.Open)
                {
                    sqlConnection.Close();
                }
            }

            return result;
        }


        /// <summary>
        /// Builds one SQL batch that inserts each link into SYS_LINK under a new RID, runs
        /// DOC_SIGN_DELETE for that RID and object code, and then deletes the RID rows. The
        /// protocol HTML from the returned DataSet is compressed into the success result.
        /// </summary>
        public static ServerQueryResult DeleteSignatures(string connectionString, string[] links, String objCode)
        {
            // The GUID is wrapped in quotes here, so later format strings insert RID directly as
            // an SQL literal, for example @RID='...'.
            String RID = String.Format("'{0}'", Guid.NewGuid());
            // The same cleanup text ends the batch and is run again on its own in the catch block.
            String clearSysLinkSql = String.Format(" exec dbo.SYS_LINK_DELETE @RID={0}", RID);
            try
            {
                StringBuilder q = new StringBuilder("");

                foreach (String link in links)
                {
                    // Each link becomes one insert line, for example " insert dbo.SYS_LINK (link,
                    // rid) select 15, '<guid>'". A non-integer link is inserted as NULL.
                    q.Append(String.Format(" insert dbo.SYS_LINK (link, rid) select {0}, {1} \r\n", ToSqlNumber(link), RID));
                }
                q.Append(String.Format(" exec dbo.DOC_SIGN_DELETE @RID={0},@ObjCode='{1}'\r\n {2}", RID, EscapeSqlText(objCode), clearSysLinkSql));

                DataSet deleteData = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, q.ToString(), Utils.ExtSqlCmdTimeout(connectionString));

                HTMLReportData htmlCode = HTMLReport.GetHtmlCode(deleteData, connectionString);

                // An empty protocol yields a failure result, even though the deletion batch has
                // already run.
                if (Misc.IsStringEmpty(htmlCode.HTMLCode))
                {
                    Logger.Error(String.Format("DataSet, возвращенный хранимкой установки ЭЦП, не содержит протокола. {0}", Utils.GetConnParams(connectionString)));
                    return new ServerQueryResult(null, false, "", "DataSet, возвращенный хранимкой установки ЭЦП, не содержит протокола.");
                }

                return new ServerQueryResult(Misc.SerializeAndCompress(htmlCode.HTMLCode), true, "", "");
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка удаления подписей. {0}", Utils.GetConnParams(connectionString)), e);
                // The cleanup is sent on a separate connection, because the failed batch may have
                // stopped before its own SYS_LINK_DELETE.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, clearSysLinkSql, Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Получить уровень подписывания для документа
        /// </summary>
        /// <remarks>Нужен для "документерских" шаблонов печати с подписями(ЭЦП)</remarks>
        /// <param name="oid">указывает на объект в базе, по которому мы можем получить уровень подписания</param>
        /// <returns></returns>
        public static ServerQueryResult GetSignLevel(String connectionString, String oid)
        {
            if (Misc.IsStringEmpty(oid))
            {
                return new ServerQueryResult(null, false, "", "Указан пустой oid");
            }
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, String.Format("select code from s_objects where link={0}", ToSqlNumber(oid)), Utils.ExtSqlCmdTimeout(connectionString));
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "", "Объект не найден.");
                }


                // A DBNull code turns into an empty string through ToString, which the emptiness
                // check below rejects.
                String objectCode = ds.Tables[0].Rows[0][0].ToString();

                if (Misc.IsStringEmpty(objectCode))
                {
                    return new ServerQueryResult(null, false, "", "Возвращен пустой код объекта.");
                }

                ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, String.Format("select dbo.get_val('{0}','SQUERY_UNION_EDS_REQ_LEVEL',0)", EscapeSqlText(objectCode)), Utils.ExtSqlCmdTimeout(connectionString));

                // The first cell of the second query is returned as a string; a DBNull value
                // becomes an empty string.
                return new ServerQueryResult(ds.Tables[0].Rows[0][0].ToString(), true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка получения уровня подписывания. [{0}]{1}", oid, Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Проверить уровень подписывания текущего пользователя
        /// </summary>
        /// <remarks>Нужен для "документерских" шаблонов печати с подписями(ЭЦП)</remarks>
        /// <param name="level"></param>
        /// <returns></returns>
        public static ServerQueryResult CheckSignLevel(String connectionString, int level)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                      String.Format("declare @nUid int set @nUid = user_id( suser_sname()) "+
                                                                    "select * from s_users u inner join" +
                                                                    " dbo.get_val_rec( 'NASTR_ECP_LEVELS', 'LEVEL{0}_USERS') L " +
                                                                    "on L.record = u.uid where u.uid = @nUid", level),
                                                      Utils.ExtSqlCmdTimeout(connectionString));

                // No matching row means the current user is not listed for this level, and the
                // same text is passed as both messages.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return new ServerQueryResult(null, false, "Недостаточный уровень ЭЦП пользователя.", "Недостаточный уровень ЭЦП пользователя.");
                }

                return new ServerQueryResult(true, true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка проверки уровня подписывания текущего пользователя. [{0}]{1}", level, Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }
        /// <summary>
        /// Проверка списка сертификатов
        /// </summary>
        public static ServerQueryResult CheckRevocationList(String connectionString)
        {
            try
            {

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                                                                    "declare @nUid int set @nUid = user_id( suser_sname()) exec get_val_1 'NASTR_EDS_CHK_REVOCATION_LIST', 'CASE_VALUE', @nUid",
                                                      Utils.ExtSqlCmdTimeout(connectionString));

                return new ServerQueryResult(ds.Tables[0].Rows[0][0].ToString(), true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка проверки списка отозванных сертификатов. {0}", Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }


        /// <summary>
        /// Runs four separate commands, each on its own connection opened from the connection
        /// string, with no shared transaction. If a later command fails, the earlier ones stay
        /// applied.
        /// </summary>
        public static ServerQueryResult SaveAutonomSign(String connectionString, String sigCount, String certStr, String link, String path)
        {
            try
            {
                // Writes the signature count into orders and the certificate text into value on
                // the DIGITAL_SIGNATURE row that belongs to link.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, 
                    String.Format("update rem1_app set orders={0},value='{1}' where link_up={2} and object=(select dbo.obj_id('DIGITAL_SIGNATURE'))", ToSqlNumber(sigCount), EscapeSqlText(certStr), ToSqlNumber(link)), 
                    Utils.ExtSqlCmdTimeout(connectionString));

                // Stores the path on the REFERENCE_OUT_FILE_NAME row that belongs to link.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                    String.Format("update rem1_app set value='{0}' where link_up={1} and object=(select dbo.obj_id('REFERENCE_OUT_FILE_NAME'))", EscapeSqlText(path), ToSqlNumber(link)),
                    Utils.ExtSqlCmdTimeout(connectionString));

                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                    String.Format("update rem1_app set value='{0}' where link_up={1} and object=(select dbo.obj_id('REFERENCE_OUT_FILE_NAME'))", EscapeSqlText(path), ToSqlNumber(link)),
                    Utils.ExtSqlCmdTimeout(connectionString));

                // Looks up the 'ready_for_sending' status of SYS_STAT_EODDOCSTATUS and adds a
                // rem1_sign row for link. If no status row exists, @remLink stays NULL and stat is
                // inserted as NULL.
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text,
                    String.Format("declare @remLink int select @remLink=link from s_note where code='ready_for_sending' and object=(select dbo.obj_id('SYS_STAT_EODDOCSTATUS')) insert rem1_sign(link_up,stat)values({0}, @remLink)", ToSqlNumber(link)),
                   Utils.ExtSqlCmdTimeout(connectionString));

                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка сохранения подписей автономных документов. {0}", Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

    }
}
