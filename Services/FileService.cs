/*
 * Handles file input and output for the service. It reads a document from a stored folder and file
 * name, writes uploaded bytes to a fresh temporary file and appends more bytes to an existing one,
 * and also runs a logger check. Each file method opens a FileStream inside try/finally so it is
 * disposed. Failures are logged with the connection parameters and returned as null or a message
 * rather than thrown. TemporaryDirectory decides where SaveTemporary writes.
 */
using System;
using System.IO;
using System.Web;
using Microsoft.ApplicationBlocks.Data;
using System.Web.Configuration;
using System.Diagnostics;
using System.Data.SqlClient;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    public sealed class FileService
    {
        
        #region Temporary dir

        /// <summary>
        /// Folder name relative to the application root; it is the last fallback here and the
        /// folder AdminService clears.
        /// </summary>
        public const string TEMP_DIR = "temp";
        /// <summary>
        /// A non-empty value short-circuits the lookup below; otherwise the directory is resolved
        /// again on every call.
        /// </summary>
        private static string tempDirPath = "";
        public static string TemporaryDirectory
        {
            get
            {
                if (!Misc.IsStringEmpty(tempDirPath))
                    return tempDirPath;

                // Lookup order is TMP, then TEMP, then the application's temp folder.
                string dirPath = Environment.GetEnvironmentVariable("TMP");
                if (Misc.IsStringEmpty(dirPath))
                    dirPath = Environment.GetEnvironmentVariable("TEMP");
                if (Misc.IsStringEmpty(dirPath))
                    dirPath = HttpContext.Current.Server.MapPath(TEMP_DIR);

                // Separators are trimmed from both ends and exactly one is appended, so "C:\Temp\"
                // yields "C:\Temp\" and "C:\Temp" gains one.
                return string.Format("{0}{1}", dirPath.Trim(Path.DirectorySeparatorChar), Path.DirectorySeparatorChar);
            }
        }
        #endregion

        /// <summary>
        /// Загружает файл по пути и файлу из таблицы REM1
        /// </summary>
        /// <param name="path">Путь к первичке</param>
        /// <param name="fileName">полное имя файла</param>
        /// <returns></returns>
        public static byte[] LoadFromPathFile(string connectionString, string path, string fileName)
        {
            string filePath = "";

            FileStream fs = null;
            try
            {
                char[] trimChars = new char[] { ' ', '/', '\\' };
                // Spaces and both slash kinds are trimmed at the joint so the pieces join with
                // exactly one separator; "D:\docs\ " and "/a.pdf" give "D:\docs\a.pdf".
                filePath = string.Format("{0}{1}{2}", path.TrimEnd(trimChars), Path.DirectorySeparatorChar, fileName.TrimStart(trimChars));
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                FileInfo fileInfo = new FileInfo(filePath);
                // The buffer is sized from the file's length on disk.
                byte[] data = new byte[fileInfo.Length];
                fs.Read(data, 0, data.Length);
                return data;
            }
            catch (Exception e)
            {
                // Any failure, including a missing file, is logged and null is returned.
                Logger.Error(string.Format("Ошибка открытия файла {0}. {1}", filePath, Utils.GetConnParams(connectionString)), e);
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
            return null;
        }

        public static string LogTest()
        {
            try
            {
                // Writes one message at each level; only an exception from the logger changes the
                // returned text.
                Logger.Debug(string.Format("Тест записи в лог {0}", DateTime.Now));
                Logger.Info(string.Format("Тест записи в лог {0}", DateTime.Now));
                Logger.Warn(string.Format("Тест записи в лог {0}", DateTime.Now));
                Logger.Error(string.Format("Тест записи в лог {0}", DateTime.Now));
                return "Тесты успешно пройдены";
            }
            catch (Exception ex)
            {
                return string.Format("Ошибка сохранения в лог. {0}", ex.Message);
            }
        }

        /// <summary>
        /// Сохранение данных в файл во временную директорию. 
        /// Имя файла формируется следующим образом: уникальный префикс + символ_разделения_имени_файла + название файла
        /// Пример: 8906c26d-2f8e-48f0-a217-dc78caeb8bac\YSC01085_0.pdf
        /// </summary>
        /// <param name="fileName">Наименование файла</param>
        /// <param name="bytes">Массив байт файла</param>
        /// <returns></returns>
        public static string SaveTemporary(string connectionString, string fileName, byte[] bytes)
        {
            // The path is TemporaryDirectory, a new GUID folder, then the bare name plus .tmp, so
            // "in/a.pdf" becomes "<temp>\<guid>\a.pdf.tmp". Path.GetFileName drops any folders in
            // the supplied name.
            string destFile = string.Format("{0}{1}{2}{3}.tmp", TemporaryDirectory, Guid.NewGuid(), Path.DirectorySeparatorChar, Path.GetFileName(fileName));
            while (File.Exists(destFile))
            {
            }

            FileStream fs = null;
            try
            {
                string path = Path.GetDirectoryName(destFile);
                // The GUID folder is new for each call, so it normally has to be created here.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // CreateNew fails rather than overwrite an existing file; on any error the path is
                // logged and null is returned.
                fs = new FileStream(destFile, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                fs.Write(bytes, 0, bytes.Length);
                Logger.Debug(string.Format("Создали временный файл по пути {0}. {1}", destFile, Utils.GetConnParams(connectionString)));
                return destFile;

            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка при записи файла {0}. {1}", destFile, Utils.GetConnParams(connectionString) ), e);
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
            return null;
        }

        public static string AppendFile(string connectionString, string fileName, byte[] bytes)
        {
            FileStream fs = null;
            try
            {
                // A missing file is turned into an exception, so it is logged and reported like
                // any other failure.
                if (!File.Exists(fileName))
                    throw new ArgumentException("Файл не найден.", "fileName");

                fs = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.None);
                fs.Write(bytes, 0, bytes.Length);
                // An empty string means success; a failure returns a fixed message instead of
                // throwing.
                return "";
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка при добавлении в файл {0}. {1}", fileName, Utils.GetConnParams(connectionString)), e);
                return "Ошибка при добавлении в файл.";
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
        }
    }
}
