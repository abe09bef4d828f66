using System;
using System.Data;
using System.IO;
using System.Web;
using System.Collections.Generic;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    internal static class PrimaryFilesFacade
    {
        enum PrimarySourceMode
        {
            NotSpecified = 0,
            FileServer = 1,
            WebService = 2,
            SqlServer = 3
        }


        /// <summary>Получить ресим работы с первичкой.</summary>
        /// <returns>
        /// Значение параметра NASTR_PRIMARY_DOC_STORAGE:
        ///  1 -- Не указано ни чего
        ///  2 -- Внешний веб-сервис.
        ///  3 -- SQL Server
        ///  4 -- Файл-сервер
        /// Прочие значения -- режим не указан.
        ///  
        /// В случае ошибки генерируется исключение
        /// </returns>
        static PrimarySourceMode GetPrimarySource(string connectionString)
        {
          // The setting's value is read from the first column of the first row; an empty result
          // leaves the mode at 0, which falls to the default branch.
          DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
              "select dbo.get_val('NASTR_PRIMARY_DOC_STORAGE','CASE_VALUE', 0)"
              , Utils.ExtSqlCmdTimeout(connectionString));
          // Only the first character is parsed, so a value like "4 - file server" still selects
          // mode 4; a non-digit first character leaves 0.
          int primaryMode = 0;
          if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
          {
            string value = ds.Tables[0].Rows[0][0].ToString().Trim();
            if (value.Length > 0)
              int.TryParse(value.Substring(0,1), out primaryMode);
          }
          // The stored codes do not match the enum's numeric values: stored 4 maps to FileServer
          // (enum 1), stored 2 to WebService and stored 3 to SqlServer.
          switch(primaryMode)
          {
              case 1: return PrimarySourceMode.NotSpecified;
              case 2: return PrimarySourceMode.WebService;
              case 3: return PrimarySourceMode.SqlServer;
              case 4: return PrimarySourceMode.FileServer;
              // Any unknown code, including 0 from an empty or unparsable setting, is logged and
              // treated as NotSpecified, which the callers handle as local storage.
              default:
                  Logger.Error(string.Format("Не удалось получить режим работы с первичкой. Используем неопределенный. {0}", Utils.GetConnParams(connectionString)));
                  return PrimarySourceMode.NotSpecified;
          }
        }

        /// <summary>Записать данные в файл. Использовать в режиме отладки.</summary>
        /// <param name="bytes">байты, которые надо записать</param>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента. Начинается с буквы пользователя.</param>
        /// <returns>Путь к файлу относительно корневой папки первички
        /// В случае неудачи исключение</returns>
        private static string AddFileLocal(string connectionString, byte[] bytes, string fileName)
        {
            // Files in local mode live under the "uploads" folder of the current request's
            // application, so this needs an active HttpContext.
            string serverDir = HttpContext.Current.Server.MapPath("uploads");
            // Only the bare name is kept, so any client-side folder part is discarded before the
            // server path is built.
            fileName = Path.GetFileName(fileName); //Учитывая тот факт, что имя пользовательского каталога может быть разным,
            //убираем все лишние символы.

            //Собираем новое имя файла в соответствии со стандартом 
            //имя пользователя\тики_изначальное имя файла
            System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            // The stored name is uploads\UserID\Ticks_name, with the user from the connection
            // string; for example user "ivan" gives uploads\ivan\638000000000000000_act.pdf.
            do{
                // Each retry wraps the previous result, not the bare name, so a second pass would
                // nest the full path inside the new name.
                fileName = string.Format("{0}{1}{2}{1}{3}_{4}", serverDir, Path.DirectorySeparatorChar
                    , builder.UserID, DateTime.Now.Ticks, fileName);
            } while(File.Exists(fileName));// файл с таким именем уже есть? Чтобы сгенерить длинное число нужно 
            // будет потратить чуть больше 292 лет.                                                     
            // Поэтому в цикле никогда не пребываем больше одного раза.

            FileStream f = null;
            try
            {
                string dir = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // CreateNew throws if the file appeared after the existence check, so an existing
                // file is never overwritten.
                f = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                f.Write(bytes, 0, bytes.Length);
                Logger.Debug(string.Format("Сохранили файл {0}. {1}", fileName, Utils.GetConnParams(connectionString)));
                // The returned path is relative to the uploads root, e.g.
                // "ivan\638000000000000000_act.pdf", and is the form GetFile and RemoveFile
                // expect.
                fileName = fileName.Substring(serverDir.Length).Trim(Path.DirectorySeparatorChar);
                return fileName;
            }
            finally
            {
                if (f != null) f.Dispose();
            }
        }

        static string GetFileServicePath(string connectionString)
        {
            // The file-server root comes from the user-level setting NASTR_PRIMARY_DOC_FILE; an
            // empty value makes the file-server operations fail softly.
            return SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_PRIMARY_DOC_FILE" , "CHAR_VALUE");
        }

        /// <summary>Записать данные в файл. Использовать в режиме выгрузки сервером.</summary>
        /// <param name="bytes">байты, которые надо записать</param>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента. Начинается с буквы пользователя.</param>
        /// <returns>Путь к файлу относительно корневой папки первички
        /// В случае неудачи исключение</returns>
        private static string AddFileFService(string connectionString, byte[] bytes, string fileName)
        {
            string fileServerDir = GetFileServicePath(connectionString);
            // With no configured root the method throws, so AddFile reports the failure.
            if (Misc.IsStringEmpty(fileServerDir))
            {
                Logger.Error(string.Format("Ошибка получения пути первички на файл-сервисе {0}", Utils.GetConnParams(connectionString)));
                throw new Exception("Не задан путь первички на файл-сервисе.");
            }
            // Trailing separators are removed so the Substring in the return step cuts exactly at
            // the root and the leading separator is trimmed off.
            fileServerDir = fileServerDir.TrimEnd(Path.DirectorySeparatorChar);
            fileName      = Path.GetFileName(fileName); //Учитывая тот факт, что имя пользовательского каталога может быть разным,
            //убираем все лишние символы.

            //Собираем новое имя файла в соответствии со стандартом 
            //имя пользователя\тики_изначальное имя файла
            System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            // The naming rule matches AddFileLocal: root\UserID\Ticks_name.
            do
            {
                fileName = string.Format("{0}{1}{2}{1}{3}_{4}", fileServerDir, Path.DirectorySeparatorChar
                    , builder.UserID, DateTime.Now.Ticks, fileName);
            } while (File.Exists(fileName));// файл с таким именем уже есть? Чтобы сгенерить длинное число нужно 
            // будет потратить чуть больше 292 лет.                                                     
            // Поэтому в цикле никогда не пребываем больше одного раза.

            FileStream f = null;
            try
            {
                string dir = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // CreateNew makes the write fail instead of replacing a file that exists already.
                f = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                f.Write(bytes, 0, bytes.Length);
                Logger.Debug(string.Format("Сохранили файл {0}. {1}", fileName, Utils.GetConnParams(connectionString)));
                // The result is relative to the file-server root, for example
                // "ivan\638000000000000000_act.pdf".
                fileName = fileName.Substring(fileServerDir.Length).Trim(Path.DirectorySeparatorChar);
                return fileName;
            }
            finally
            {
                if (f != null) f.Dispose();
            }
        }

        static string GetWebServicePath(string connectionString)
        {
            string serviceUrl = SqlCommon.GetUserObjectPropertyValue(connectionString, "NASTR_PRIMARY_DOC_URL", "CHAR_VALUE");
            if (!Misc.IsStringEmpty(serviceUrl) && !serviceUrl.EndsWith("UploadService.asmx", StringComparison.InvariantCultureIgnoreCase))
                serviceUrl = string.Format("{0}/{1}", serviceUrl.Trim().TrimEnd('/'), "UploadService.asmx");
            return serviceUrl;
        }

        /// <summary>Записать данные в файл. Использовать в режиме выгрузки сервером.</summary>
        /// <param name="bytes">байты, которые надо записать</param>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента. Начинается с буквы пользователя.</param>
        /// <returns>Путь к файлу относительно корневой папки первички
        /// В случае неудачи исключение</returns>
        private static string AddFileWebService(string connectionString, byte[] bytes, string fileName)
        { 
            //Собираем новое имя файла в соответствии со стандартом 
            //имя пользователя\дата\изначальное имя файла
            System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            // Unlike the file modes, the remote name is UserID\yyyyMMdd\name with no tick prefix,
            // e.g. "ivan\20240131\act.pdf", and the returned path comes from the remote service.
            fileName = string.Format("{0}\\{1}\\{2}", builder.UserID, DateTime.Now.ToString("yyyyMMdd"), fileName);
            return PrimaryRemoteService.UploadFile(GetWebServicePath(connectionString), fileName, bytes);
        }

        /// <summary>Записать данные в файл SQL-сертвера. </summary>
        /// <param name="bytes">байты, которые надо записать</param>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента. Начинается с буквы пользователя.</param>
        /// <returns>Идентификатор документа, который теперь содержит данный файл.</returns>
        /// <remarks>Не действующий метод.</remarks>
        private static string AddFileSql(string connectionString, byte[] bytes, string fileName)
        {
            throw new Exception ("Данный режим не поддерживается.");
        }

        public static ServerQueryResult AddFile(string connectionString, byte[] bytes, string fileName)
        {
            // The mode is declared outside the try so the catch can log which mode failed.
            var mode = PrimarySourceMode.NotSpecified;
            try
            {
                mode = GetPrimarySource(connectionString);
                switch(mode)
                {
                    // Every failure is turned into an unsuccessful result carrying the exception
                    // message; callers never receive the exception itself.
                    case PrimarySourceMode.FileServer : return new ServerQueryResult(AddFileFService(connectionString, bytes, fileName), true);
                    case PrimarySourceMode.WebService : return new ServerQueryResult(AddFileWebService(connectionString, bytes, fileName), true);
                    case PrimarySourceMode.SqlServer  : return new ServerQueryResult(AddFileSql(connectionString, bytes, fileName), true);
                    // NotSpecified and any unrecognised setting fall back to local storage.
                    default                           : return new ServerQueryResult(AddFileLocal(connectionString, bytes, fileName), true);
                }
            }
            catch(Exception ex)
            {
                Logger.Error(string.Format("Ошибка сохранения файла первички. {0} в режиме {1}. {2}", fileName, mode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>Проверить, что путь к файлу не выходит за пределы корневой папки первички.</summary>
        private static void CheckPathInsideDir(string baseDir, string filePath)
        {
            // A separator is appended to the root so that a sibling such as "uploads2" does not
            // pass a prefix check against "uploads".
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Full paths resolve ".." segments before the comparison, and the comparison ignores
            // case to match Windows file system behaviour.
            if (!Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("Путь к файлу выходит за пределы корневой папки первички.");
        }

        /// <summary>Получить файл первички из локального каталога</summary>
        private static byte[] GetFileLocal(string connectionString, string fileName)
        {
            // The trimmed root is used both to build the path and for the containment check.
            var serverDir = HttpContext.Current.Server.MapPath("uploads").Trim(Path.DirectorySeparatorChar);
            fileName = fileName.Trim(Path.DirectorySeparatorChar);
            fileName = string.Format("{0}{1}{2}", serverDir, Path.DirectorySeparatorChar, fileName);
            // The relative name comes from the client, so the combined path is checked to stay
            // under the root before anything is opened.
            CheckPathInsideDir(serverDir, fileName);
            FileStream f = null;
            try
            {
                f = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                byte[] bytes = new byte[f.Length];
                // A single Read call is used for the whole length; the array is sized from the
                // file length beforehand.
                f.Read(bytes, 0, bytes.Length);
                Logger.Debug(string.Format("Загрузили файл {0}. {1}", fileName, Utils.GetConnParams(connectionString)));
                return bytes;
            } finally
            {
                if (f != null) f.Dispose();
            }
        }

        /// <summary>Получить файл первички с файл-сервера</summary>
        private static byte[] GetFileFService(string connectionString, string fileName)
        {
            string fileServerDir = GetFileServicePath(connectionString);
            if (Misc.IsStringEmpty(fileServerDir))
            {
                Logger.Error(string.Format("Ошибка получения пути первички на файл-сервисе {0}", Utils.GetConnParams(connectionString)));
                // Throwing here makes GetFile report the failure.
                throw new Exception("Не задан путь первички на файл-сервисе.");
            }
            fileServerDir = fileServerDir.TrimEnd(Path.DirectorySeparatorChar);
            fileName = fileName.Trim(Path.DirectorySeparatorChar);
            fileName = string.Format("{0}{1}{2}", fileServerDir, Path.DirectorySeparatorChar, fileName);
            // The check runs after the client name is joined to the root and before any file
            // access.
            CheckPathInsideDir(fileServerDir, fileName);
            FileStream f = null;
            try
            {
                f = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                byte[] bytes = new byte[f.Length];
                f.Read(bytes, 0, bytes.Length);
                Logger.Debug(string.Format("Загрузили файл {0}. {1}", fileName, Utils.GetConnParams(connectionString)));
                return bytes;
            }
            finally
            {
                if (f != null) f.Dispose();
            }
        }

        /// <summary>Получить файл первички через внешний веб-сервис.</summary>
        /// <param name="fileName">Путь к файлу относительно корневой папки первички.</param>
        /// <returns>Содержимое файла
        /// В случае неудачи исключение</returns>
        private static byte[] GetFileWebService(string connectionString, string fileName)
        {
            return PrimaryRemoteService.GetFile(GetWebServicePath(connectionString), fileName);
        }

        /// <summary>Получить файл с SQL-сервера
        /// </summary>
        /// <remarks>Не действующий метод.</remarks>
        private static byte[] GetFileSql(string connectionString, string fileName)
        {
            throw new Exception("Данный режим не поддерживается.");
        }

        /// <summary>
        /// Read failures are logged with the same save-failure text used by AddFile.
        /// </summary>
        public static ServerQueryResult GetFile(string connectionString, string fileName)
        {
            PrimarySourceMode mode = PrimarySourceMode.NotSpecified;
            try
            {
                mode = GetPrimarySource(connectionString);
                switch(mode)
                {
                    case PrimarySourceMode.FileServer : return new ServerQueryResult(GetFileFService(connectionString, fileName), true);
                    case PrimarySourceMode.WebService: return new ServerQueryResult(GetFileWebService(connectionString, fileName), true);
                    case PrimarySourceMode.SqlServer: return new ServerQueryResult(GetFileSql(connectionString, fileName), true);
                    default : return new ServerQueryResult(GetFileLocal(connectionString, fileName), true);
                }
            }
            catch(Exception ex)
            {
                Logger.Error(string.Format("Ошибка сохранения файла первички. {0} в режиме {1} {2}", fileName, mode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>Удалить файл первички. Использовать в режиме отладки.</summary>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента.
        /// Начинается с буквы пользователя. Учитывая тот факт, что имя пользовательского каталога может быть разным,
        /// все лишние символы убираем.
        /// </param>
        /// <returns>Удалось или нет</returns>
        private static bool RemoveFileLocal(string fileName)
        {
            // Unlike the other modes, the name is not trimmed of separators before joining, though
            // the containment check still applies.
            string serverDir = System.Web.HttpContext.Current.Server.MapPath("uploads");
            fileName = string.Format("{0}{1}{2}", serverDir, Path.DirectorySeparatorChar, fileName);
            // The check precedes any existence test or deletion, so names outside the root are
            // rejected even if no such file exists.
            CheckPathInsideDir(serverDir, fileName);
            // A missing file counts as removed, so repeated deletes succeed.
            if (!File.Exists(fileName)) return true;
            File.Delete(fileName);
            string dir = Path.GetDirectoryName(fileName);
            // The folder is deleted when it is empty or holds only a thumbs.db file left by
            // Windows Explorer.
            string[] files = Directory.GetFiles(dir);
            if (files.Length > 1) return true;
            if (files.Length == 1 && !files[0].EndsWith("thumbs.db", StringComparison.InvariantCultureIgnoreCase)) return true;
            // The uploads root itself is never deleted: it holds the other users' folders.
            if (Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar).Equals(Path.GetFullPath(serverDir).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)) return true;
            // Recursive delete also removes that thumbs.db and any subfolders.
            Directory.Delete(dir, true); //Если каталог пуст, то его нужно удалить.
            return true;
        }

        /// <summary>Удалить файл первички. Использовать в режиме файл-сервера.</summary>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента.
        /// Начинается с буквы пользователя. Учитывая тот факт, что имя пользовательского каталога может быть разным,
        /// все лишние символы убираем.
        /// </param>
        /// <returns>Удалось или нет</returns>
        private static bool RemoveFileFService(string connectionString, string fileName)
        {
            string fileServerDir = GetFileServicePath(connectionString);
            if (Misc.IsStringEmpty(fileServerDir))
            {
                Logger.Error(string.Format("Ошибка получения пути первички на файл-сервисе {0}", Utils.GetConnParams(connectionString)));
                return false;
            }
            fileServerDir = fileServerDir.TrimEnd(Path.DirectorySeparatorChar);
            fileName = fileName.Trim(Path.DirectorySeparatorChar);
            fileName = string.Format("{0}{1}{2}", fileServerDir, Path.DirectorySeparatorChar, fileName);
            CheckPathInsideDir(fileServerDir, fileName);
            // A missing file counts as removed, as in local mode.
            if (!File.Exists(fileName)) return true;
            File.Delete(fileName);
            string dir = Path.GetDirectoryName(fileName);
            string[] files = Directory.GetFiles(dir);
            // Only the file's own folder is pruned; parent folders are left in place.
            if (files.Length > 1) return true;
            if (files.Length == 1 && !files[0].EndsWith("thumbs.db", StringComparison.InvariantCultureIgnoreCase)) return true;
            // The file-server root itself is never deleted, as in local mode.
            if (Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar).Equals(Path.GetFullPath(fileServerDir).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)) return true;
            Directory.Delete(dir, true); //Если каталог пуст, то его нужно удалить.
            return true;
        }

        /// <summary>Удалить файл первички. Использовать в режиме выгрузки.</summary>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента.
        /// Начинается с буквы пользователя. Учитывая тот факт, что имя пользовательского каталога может быть разным,
        /// все лишние символы убираем.
        /// </param>
        /// <returns>Удалось или нет</returns>
        private static bool RemoveFileWebService(string connectionString, string fileName)
        {
            // The remote call returns nothing here, so success is reported unless it throws.
            PrimaryRemoteService.RemoveFile(GetWebServicePath(connectionString), fileName);
            return true;
        }

        /// <summary>Удалить файл первички из данных SQL Server.</summary>
        /// <param name="fileName">Название файла в том формате, в котором он приходит от клиента.
        /// Начинается с буквы пользователя. Учитывая тот факт, что имя пользовательского каталога может быть разным,
        /// все лишние символы убираем.
        /// </param>
        /// <returns>Удалось или нет</returns>
        /// <remark>Не действующий метод.</remark>
        private static bool RemoveFileSql(string connectionString, string fileName)
        {
            throw new Exception("Данный режим не поддерживается.");
        }

        public static ServerQueryResult RemoveFile(string connectionString, string fileName)
        {
            PrimarySourceMode mode = PrimarySourceMode.NotSpecified;
            try
            {
                mode = GetPrimarySource(connectionString);
                switch (mode)
                {
                    // A null-root configuration error yields an unsuccessful result from
                    // RemoveFileFService without an exception.
                    case PrimarySourceMode.FileServer : return new ServerQueryResult(null, RemoveFileFService(connectionString, fileName)); //Выгрузка.
                    case PrimarySourceMode.WebService : return new ServerQueryResult(null, RemoveFileWebService(connectionString, fileName)); //Выгрузка.
                    case PrimarySourceMode.SqlServer  : return new ServerQueryResult(null, RemoveFileSql(connectionString, fileName));
                    default                           : return new ServerQueryResult(null, RemoveFileLocal(fileName));
                }
            }
            catch(Exception ex)
            {
                Logger.Error(string.Format("Ошибка удаления файла первички. {0} в режиме {1} {2}", fileName, mode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>Получить коллекцию файлов первички. В случае ошибки возвращает неуспешный результат</summary>
        public static ServerQueryResult GetFilesList(string connectionString)
        {
            PrimarySourceMode mode = PrimarySourceMode.NotSpecified;
            try
            {
                mode = GetPrimarySource(connectionString);
                switch (mode)
                {
                    case PrimarySourceMode.FileServer :
                        {
                            // An empty configured root reaches Directory.GetDirectories and fails
                            // there, which the catch reports.
                            var dir = GetFileServicePath(connectionString);
                            return new ServerQueryResult(GetPrimaryFilesList(dir), true);
                        }
                    // Listing is supported only for folder-based storage; the exception becomes an
                    // unsuccessful result in the catch.
                    case PrimarySourceMode.WebService :
                        {
                            throw new Exception("Данная возможность не поддерживается");
                        }
                    case PrimarySourceMode.SqlServer :
                        {
                            throw new Exception("Данная возможность не поддерживается");
                        }
                    default :                           //Локальный сервер. Возвращаем коллекцию файлов первички.
                        {
                            var dir = HttpContext.Current.Server.MapPath("uploads");
                            return new ServerQueryResult(GetPrimaryFilesList(dir), true);
                        }
                    
                }
            }
            catch(Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения коллекции файлов первички. В режиме {0} {1}", mode, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// The scan covers the root, first-level folders and second-level folders only; deeper
        /// files are not listed.
        /// </summary>
        private static SortedDictionary<string, string> GetPrimaryFilesList(string path)
        {
            // Keys are lower-cased relative paths and values keep the original case; the comparer
            // also ignores case.
            SortedDictionary<string, string> primaryFilesList = new SortedDictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            
            // Первый уровень вложенности (первые папки)
            string[] firstLevelDirs = Directory.GetDirectories(path);
            char[] trimChars = new char[] {Path.DirectorySeparatorChar};
            for (int k = 0; k < firstLevelDirs.Length; k++)
            {
                string firstLevelDir = firstLevelDirs[k];
                
                // Второй уровень вложенности (вторые папки)
                foreach (string scndLevelDir in Directory.GetDirectories(firstLevelDir))
                {
                    // Файлы
                    foreach (string fileName in Directory.GetFiles(scndLevelDir))
                    {
                        // Values are relative to the given root with leading separators trimmed,
                        // e.g. "ivan\638000000000000000_act.pdf".
                        string value = fileName.Substring(path.Length, fileName.Length - path.Length).Trim(trimChars);
                        // Add throws on a duplicate key, which the caller turns into an
                        // unsuccessful result.
                        primaryFilesList.Add(value.ToLower(), value);
                    }
                }
                // Файлы
                string[] files = Directory.GetFiles(firstLevelDir);
                foreach (string fileName in files)
                {
                    var value = fileName.Substring(path.Length, fileName.Length - path.Length).Trim(trimChars);
                    primaryFilesList.Add(value.ToLower(), value);
                }
            }

            // Файлы первого уровня вложенности (без папки)
            foreach (string fileName in Directory.GetFiles(path))
            {
                string value = fileName.Substring(path.Length, fileName.Length - path.Length).Trim(trimChars);
                primaryFilesList.Add(value.ToLower(), value);
            }

            return primaryFilesList;
        }


    }
}
