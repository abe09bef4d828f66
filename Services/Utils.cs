/*
 * Server-side helpers that run SQL commands through SqlHelper against a given connection string
 * and wrap the outcome in ServerQueryResult; when a call throws, S is false and the exception
 * message goes in L, with U left empty. Connection strings are parsed with
 * SqlConnectionStringBuilder to get the command timeout, the user name or a password-free form,
 * and GetConnParams supplies the short server/catalog/user text used in most log messages.
 * Settings in appSettings are read from the current HTTP context; writing one updates the
 * in-memory collection where allowed and then rewrites web.config on disk. UserData carries the
 * two admin flags read for the connecting user.
 */
using System;
using System.Linq;
using System.Web;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class Utils
    {
        /// <summary>
        /// Reads the VALUE column of the first row of the first table returned by get_val_1 for
        /// PROJECT/RELEASE_NUMBER and returns it as D unconverted. No tables or no rows give S
        /// false with the reason in L.
        /// </summary>
        public static ServerQueryResult GetBksVersion(string connectionStr)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionStr, CommandType.Text, "exec get_val_1 'PROJECT', 'RELEASE_NUMBER',NULL", Utils.ExtSqlCmdTimeout(connectionStr));
                if (ds.Tables.Count == 0)
                    return new ServerQueryResult(null, false, "", "Возвращено 0 таблиц. Получение версии БКС невозможно");
                if (ds.Tables[0].Rows.Count == 0)
                    return new ServerQueryResult(null, false, "", "Возвращено 0 рядов. Получение версии БКС невозможно");

                return new ServerQueryResult(ds.Tables[0].Rows[0]["VALUE"], true);
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка получения версии БКС.  {0}", GetConnParams(connectionStr)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// The timeout handed to every SqlHelper call in this class is the Connect Timeout of the
        /// connection string itself. For "Server=s;Connect Timeout=30" this returns 30; a string
        /// without the key gives the builder's default; a string the builder cannot parse is logged
        /// and gives 60.
        /// </summary>
        public static int ExtSqlCmdTimeout(string connectionStr)
        {
            // GetBksVersion catches this inside its try and returns a failed result, while
            // GetUserData, which catches only FormatException, lets it propagate.
            if (Misc.IsStringEmpty(connectionStr))
                throw new ArgumentNullException("connectionStr", "Невозможно получить значение таймаута из неиинициализированной строки");
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionStr);
                return builder.ConnectTimeout;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка разбора строки подключения. Возвращаем значение по умолчанию == 60. {0}", GetConnParams(connectionStr)), e);
                return 60;
            }
        }
        /// <summary>
        /// Rebuilds the connection string with the Password value set to empty, keeping every other
        /// key. A parse failure is logged and gives an empty string.
        /// </summary>
        public static string CleanConnectionString(string connectionString)
        {
            if (Misc.IsStringEmpty(connectionString))
                throw new ArgumentNullException("connectionString", "Невозможно получить строку подключения без пароля из неиинициализированной строки");
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                builder.Password = "";
                return builder.ConnectionString;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка разбора строки подключения. {0}", GetConnParams(connectionString)), e);
                return "";
            }
        }
        /// <summary>
        /// Получить в сериализованном виде строку Source=server;Initial Catalog=base;User ID=user
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetConnParams(string connectionString)
        {
            // Wraps Misc.GetConnectParams so a malformed string cannot break the logging call it
            // is used in; on failure it logs by itself and returns an empty string.
            try
            {
                return Misc.GetConnectParams(connectionString);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка разбора строки подключения.", ex);
                return "";
            }
        }
        /// <summary>
        /// Only FormatException is caught here; other exception types from the builder reach the
        /// caller.
        /// </summary>
        public static string GetUserName(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                return builder.UserID;
            }
            catch (FormatException fe)
            {
                Logger.Error("Неверный формат строки подключения", fe);
                return "";
            }
        }

        /// <summary>
        /// The full user list from admin_users_groups is filtered in memory by NAME equal to the
        /// User ID of the connection string. No table or no matching row gives null. ADM_SYS above
        /// zero sets IsSysAdmin and ADM_ARM exactly 4 sets IsComplexAdmin; a value that does not
        /// parse as int leaves its flag false. Example: ADM_SYS "1", ADM_ARM "2" gives IsSysAdmin
        /// true, IsComplexAdmin false, IsAdmin true.
        /// </summary>
        public static UserData GetUserData(string connectionString)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "exec admin_users_groups @cMode = 'get_users_list'", Utils.ExtSqlCmdTimeout(connectionString));
                if (ds.Tables.Count == 0)
                    return null;

                // The name sits inside a quoted literal of the DataTable.Select filter, so its
                // quotes are doubled: a'b becomes NAME='a''b'.
                DataRow[] rows = ds.Tables[0].Select(string.Format("NAME='{0}'", EscapeQuotes(GetUserName(connectionString))));
                if (rows.Length == 0)
                    return null;

                UserData userData = new UserData();
                int val;
                if (int.TryParse(rows[0]["ADM_SYS"].ToString(), out val))
                    userData.IsSysAdmin = val > 0;
                if (int.TryParse(rows[0]["ADM_ARM"].ToString(), out val))
                    userData.IsComplexAdmin = val == 4;

                return userData;
            }
            catch (FormatException fe)
            {
                Logger.Error(string.Format("Не удалось получить данные пользователя [{0}]", GetConnParams(connectionString)), fe);
                return null;
            }
        }

        /// <summary>
        /// Null passes through as null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private const string SETTINGS_SECTION = "appSettings";
        /// <summary>
        /// Returns the first value stored for settingCode in appSettings. A missing section, a
        /// missing key or any exception gives an empty string, so an absent setting looks the same
        /// as an empty one. Outside a request HttpContext.Current is null; the resulting exception
        /// is logged and also gives "".
        /// </summary>
        public static string GetWebConfigSettingValue(string settingCode)
        {
            try
            {
                object section = HttpContext.Current.GetSection(SETTINGS_SECTION);
                NameValueCollection sect = section as NameValueCollection;
                if (sect == null)
                    return "";
                string[] val = sect.GetValues(settingCode);
                if (val != null && val.Length > 0)
                    return val[0];

                return "";
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка получения значения настройки {0}", settingCode), e);
                return "";
            }
        }

        /// <summary>
        /// Returns true once web.config has been saved, even when the in-memory Set was refused.
        /// Any failure while reading or writing the file is logged and gives false.
        /// </summary>
        public static bool SetWebConfigSettingValue(string settingCode, string value) 
        {
            try
            {
                object section = HttpContext.Current.GetSection(SETTINGS_SECTION);
                NameValueCollection sect = section as NameValueCollection;
                if (sect == null)
                    return false;
                try
                {
                    sect.Set(settingCode, value);
                }
                catch (System.Configuration.ConfigurationErrorsException)
                {
                    // настройки работающего приложения только для чтения: новое значение придет из файла после его перезапуска
                }

                ModifyWebConfig(settingCode, value);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка записи значения настройки {0}", settingCode), e);
                return false;
            }
        }

        /// <summary>
        /// Walks the XML down to configuration and then appSettings, matching element names
        /// case-insensitively, and takes the first child whose key attribute equals settingCode
        /// case-insensitively. A match gets its value attribute replaced; otherwise a new add
        /// element with key and value is appended. A missing section throws, which
        /// SetWebConfigSettingValue turns into false. The file is web.config in the folder that
        /// MapPath("") resolves to.
        /// </summary>
        private static void ModifyWebConfig(string settingCode, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string fileName = string.Format("{0}{1}web.config", HttpContext.Current.Server.MapPath(""), Path.DirectorySeparatorChar);
            doc.Load(fileName);
            XmlNode node = null;
            bool hasNode = false;
            foreach (XmlNode root in doc.ChildNodes)
            {
                if (root.Name.Equals("configuration", StringComparison.InvariantCultureIgnoreCase))
                {
                    node = root;
                    hasNode = true;
                    break;
                }
            }
            if (!hasNode)
                throw new Exception("Не найдена секция configuration");

            hasNode = false;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.Equals("appSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    node = child;
                    hasNode = true;
                    break;
                }
            }
            if (!hasNode)
                throw new Exception(string.Format("Не найдена секция {0}", SETTINGS_SECTION));

            hasNode = false;
            XmlNode settingNode = null;
            foreach (XmlNode chld in node.ChildNodes)      
            {
                if (chld.Attributes != null && chld.Attributes["key"] != null && chld.Attributes["key"].Value.Equals(settingCode, StringComparison.InvariantCultureIgnoreCase))
                {
                    settingNode = chld;
                    hasNode = true;
                    break;
                }
            }

            if (hasNode)
            {
                // A matching entry with no value attribute makes this line throw, and the caller
                // then returns false.
                settingNode.Attributes["value"].Value = value;
            }
            else
            {
                // The new element takes the namespace of appSettings so it matches its siblings.
                settingNode = doc.CreateElement("add", node.NamespaceURI);
                node.AppendChild(settingNode);

                XmlAttribute key = doc.CreateAttribute("key");
                key.Value = settingCode;
                settingNode.Attributes.Append(key);

                key = doc.CreateAttribute("value");
                key.Value = value;
                settingNode.Attributes.Append(key);
            }

            doc.Save(fileName);
        }

        /// <summary>
        /// Builds a single batch: drop and recreate #TMP_EXEC_LINKS, one insert per link, then
        /// EXECUTE_SERVICE_MODES reading that table. Links {"5","7"} give two inserts before the
        /// exec; null links leave the table empty. A link that is not an integer makes int.Parse
        /// throw before anything is sent, and the method returns a failed result. Only the HTML
        /// text built by HTMLReport from the result is packed and returned.
        /// </summary>
        public static ServerQueryResult ExecuteServiceMode(string connectionString, string docCode, string mode, string[] links)
        {
            const string TMP_EXEC_LINKS = "#TMP_EXEC_LINKS";
            // A local temp table exists only in its own session, so creating, filling and reading
            // it must all go in this one command text.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Format("if object_id('tempdb..{0}') is not null drop table {0} create table {0} (link int)", TMP_EXEC_LINKS));

            try
            {
                if (links != null)
                    foreach (string linkToDoc in links)
                        sb.AppendFormat(" insert into {0} (link) values({1}) ", TMP_EXEC_LINKS, int.Parse(linkToDoc));

                //Вызов sql-процедуры
                sb.AppendFormat("exec EXECUTE_SERVICE_MODES @cDocCode='{0}', @cModeCode='{1}', @cTable={2}", EscapeQuotes(docCode), EscapeQuotes(mode), TMP_EXEC_LINKS);

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sb.ToString(), Utils.ExtSqlCmdTimeout(connectionString));
                HTMLReportData htmlData = HTMLReport.GetHtmlCode(ds, connectionString);
                return new ServerQueryResult(Misc.SerializeAndCompress(htmlData.HTMLCode), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения результата сервисного режима. {0}", GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// Returns the whole DataSet from GET_OBJECT_FIELDS for PROJECT, packed with
        /// SerializeAndCompress so the client can open it with Misc.UnPackData.
        /// </summary>
        public static ServerQueryResult GetComplexData(string connectionString)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "exec GET_OBJECT_FIELDS @cObj='PROJECT',@nVisible=0", Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка GetComplexData. {0}", GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// queryData must be a string packed by SerializeAndCompress; the EXECUTE_SERVICE_DOC_MODES
        /// call is appended after a line break so both run as one batch. docCode and cMode go
        /// inside quotes with doubled quotes, while cParam1 and cParam2 are inserted as given, so
        /// callers pass them already written as SQL values such as 5, 'x' or NULL.
        /// </summary>
        public static ServerQueryResult ExecuteServiceDocModes(string connectionString, byte[] queryData, string docCode, string cMode, string cParam1, string cParam2)
        {
            try
            {
                string sqlCommand = Misc.UnPackData<string>(queryData);
                sqlCommand += string.Format("\r\n exec EXECUTE_SERVICE_DOC_MODES @cDocCode = '{0}', @cModeCode ='{1}', @nValue = {2}, @cValue = {3}", EscapeQuotes(docCode), EscapeQuotes(cMode), cParam1, cParam2);
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sqlCommand, Utils.ExtSqlCmdTimeout(connectionString));

                return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения результата ExecuteServiceDocModes. {0}", GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

    }

    /// <summary>
    /// IsAdmin is true when either flag is set.
    /// </summary>
    public class UserData
    {
        public bool IsSysAdmin;
        public bool IsComplexAdmin;
        public bool IsAdmin { get { return IsSysAdmin || IsComplexAdmin; } }
    }
}
