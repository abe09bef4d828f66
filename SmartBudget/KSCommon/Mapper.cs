using System;
using System.IO;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Локальные папки клиента: %LOCALAPPDATA%/SmartBudget/&lt;сервер_база_пользователь&gt;
    /// </summary>
    public static class Mapper
    {
        /// <summary>Локальная папка текущего соединения</summary>
        public static string LocalPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmartBudget",
                    GetFileName(String.Format("{0}_{1}_{2}", SmartClientSettings.SqlServer, SmartClientSettings.DataBase, SmartClientSettings.UserName)));
            }
        }

        /// <summary>Локальные (несохраненные на сервере и закэшированные) документы: &lt;код объекта&gt;#&lt;линк&gt;.dat</summary>
        public static string LocalDocsPath
        {
            get { return Path.Combine(LocalPath, "Documents"); }
        }

        /// <summary>Кэш остальных объектов (списки, схемы, справочники)</summary>
        public static string CachePath
        {
            get { return Path.Combine(LocalPath, "Cache"); }
        }

        // электронный обмен
        /// <summary>Протоколы (электронного приема); папка создается, если ее нет</summary>
        public static string ProtocolsPath
        {
            get { return Directory.CreateDirectory(Path.Combine(LocalPath, "Protocols")).FullName; }
        }

        /// <summary>
        /// Файл кэша объекта: документы - в папке локальных документов, остальное - в папке кэша
        /// </summary>
        public static string GetObjectPath(object doc)
        {
            return Path.Combine(doc is IDocument ? LocalDocsPath : CachePath, GetFileName(((ICacheable)doc).GetSaveId()) + ".dat");
        }

        /// <summary>Имя без недопустимых в имени файла символов</summary>
        public static string GetFileName(string name)
        {
            return String.Join("_", (name ?? "").Split(Path.GetInvalidFileNameChars()));
        }
    }
}
