using System;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Общие функции клиента и сервера: упаковка данных для передачи, проверки строк, хэш файла
    /// </summary>
    public static class Misc
    {
        public static bool IsStringEmpty(string value)
        {
            return value == null || value.Trim().Length == 0;
        }

        public static bool IsStringEmpty(object value)
        {
            return value == null || value == DBNull.Value || IsStringEmpty(value.ToString());
        }

        /// <summary>
        /// Сериализовать и сжать объект для передачи через веб-сервис
        /// </summary>
        public static byte[] SerializeAndCompress(object data)
        {
            return KSZipHandler.Compress(ObjectSerializer.Serialize(data).ToArray());
        }

        /// <summary>
        /// Распаковать и десериализовать данные, упакованные SerializeAndCompress
        /// </summary>
        public static T UnPackData<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }
            return (T)ObjectSerializer.Deserialize(KSZipHandler.Decompress(data), typeof(T));
        }

        /// <summary>
        /// Строка подключения без пароля: Source=server;Initial Catalog=base;User ID=user
        /// </summary>
        public static string GetConnectParams(string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            return string.Format("Source={0};Initial Catalog={1};User ID={2}", builder.DataSource, builder.InitialCatalog, builder.UserID);
        }

        public static byte[] GetHashFromFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(stream);
            }
        }
    }
}
