/*
 * Holds the client connection settings, read once from appSettings, and turns them into a SQL
 * connection string for the web service. Non-empty startup arguments override the server, database
 * and user name. It also keeps a per-user file of SHA-256 hashes of credential sets that once
 * connected, so a later start can tell whether the same credentials have worked before. The static
 * constructor runs on the first access to any member, so StartupArguments must already be loaded
 * by then. The properties can be set later, and ConnectionString follows such changes.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Настройки клиента: адрес веб-сервиса, SQL-сервер, база данных, пользователь и пароль из SmartBudget.exe.config
    /// (appSettings); пользователь, база и сервер из параметров запуска (StartupArguments) заменяют заданные там
    /// </summary>
    public static class SmartClientSettings
    {
        /// <summary>
        /// Per-user file under the local application data folder, with one hash per line.
        /// </summary>
        private static readonly string m_connectionsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmartBudget", "connections.dat");

        static SmartClientSettings()
        {
            AppServer = ConfigurationManager.AppSettings["AppServer"];
            // A startup value wins only when arguments were specified and that value is not empty;
            // otherwise the appSettings value is used, which may be null. Password has no startup
            // override.
            SqlServer = StartupArguments.Specified && !Misc.IsStringEmpty(StartupArguments.Server) ? StartupArguments.Server : ConfigurationManager.AppSettings["SqlServer"];
            DataBase = StartupArguments.Specified && !Misc.IsStringEmpty(StartupArguments.Database) ? StartupArguments.Database : ConfigurationManager.AppSettings["DataBase"];
            UserName = StartupArguments.Specified && !Misc.IsStringEmpty(StartupArguments.Username) ? StartupArguments.Username : ConfigurationManager.AppSettings["UserName"];
            Password = ConfigurationManager.AppSettings["Password"];
            // Any value other than "true" in any letter case, a missing key included, gives false.
            RefreshDocumentList = "true".Equals(ConfigurationManager.AppSettings["RefreshDocumentList"], StringComparison.OrdinalIgnoreCase);
            ForceDates = "true".Equals(ConfigurationManager.AppSettings["ForceDates"], StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Адрес веб-сервиса (KSSmartService.asmx)</summary>
        public static string AppServer { get; set; }

        public static string SqlServer { get; set; }

        public static string DataBase { get; set; }

        public static string UserName { get; set; }

        public static string Password { get; set; }

        /// <summary>Обновлять список документов после операций над ним</summary>
        public static bool RefreshDocumentList { get; set; }

        /// <summary>Проверять даты документов по календарю сервера</summary>
        public static bool ForceDates { get; set; }

        /// <summary>
        /// Строка соединения с SQL-сервером, которая передается веб-сервису
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                // Built anew on every read, so changes to the properties take effect at once. Null
                // parts become empty strings, and the builder quotes values that contain
                // separators such as ';'.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = SqlServer ?? "";
                builder.InitialCatalog = DataBase ?? "";
                builder.UserID = UserName ?? "";
                builder.Password = Password ?? "";
                return builder.ConnectionString;
            }
        }

        /// <summary>
        /// С этими пользователем, паролем, сервером и базой уже было соединение (можно работать без него)
        /// </summary>
        public static bool HasConnectionString(string user, string password, string server, string dataBase)
        {
            // A missing file means no remembered connection; the hash must match a whole line
            // exactly.
            return File.Exists(m_connectionsFile) && File.ReadAllLines(m_connectionsFile).Contains(Hash(user, password, server, dataBase));
        }

        /// <summary>
        /// Запомнить текущее соединение как успешное
        /// </summary>
        public static void SaveConnectionString()
        {
            // Skipping a known hash keeps duplicate lines out of the file.
            if (HasConnectionString(UserName, Password, SqlServer, DataBase))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(m_connectionsFile));
            File.AppendAllText(m_connectionsFile, Hash(UserName, Password, SqlServer, DataBase) + Environment.NewLine);
        }

        private static string Hash(string user, string password, string server, string dataBase)
        {
            // User, server and database are lower-cased but the password is not. "Admin"/"SRV" and
            // "admin"/"srv" with the same password give one hash, while a password that differs
            // only in case gives another.
            string text = string.Join("\n", (user ?? "").ToLowerInvariant(), password ?? "", (server ?? "").ToLowerInvariant(), (dataBase ?? "").ToLowerInvariant());
            using (SHA256 sha = SHA256.Create())
            {
                // The result is 64 uppercase hex characters: the 32-byte digest with
                // BitConverter's dashes removed.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
