/*
 * Manages files attached to documents as primary documents: listing them, returning a file,
 * uploading whole or in parts, and deleting records together with their files. Storage goes
 * through PrimaryFilesFacade and temporary files through FileService; uploads are checked against
 * an MD5 hash before storing. A part upload is a sequence of calls: the first creates a temporary
 * file and returns its path, the client sends that path back as fileName with every later part,
 * and the call marked last reads the file, removes its directory, checks the hash and stores it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Сервис первичных документов (файлов, прикрепленных к документам)
    /// </summary>
    public static class PrimaryService
    {
        /// <summary>Объект первичного документа; для торговых документов - свой объект</summary>
        public const string PRIMARY_CODE = "DOCUMENTS_PRIMARY";
        /// <summary>
        /// Trade documents keep their primary documents under this separate object code; isTrade
        /// chooses between the two.
        /// </summary>
        public const string PRIMARY_TRADE_CODE = "DOCUMENTS_PRIMARY_TRADE";

        /// <summary>
        /// Список первичных документов, прикрепленных к документам links (D - упакованная DataTable)
        /// </summary>
        public static ServerQueryResult GetPrimaryDocumentsList(string connectionString, string[] links, bool isTrade)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    // Each link is parsed as a number and written back, so "007" becomes "7"; a
                    // non-number throws FormatException and ends in the catch.
                    DataSet ds = DocumentService.GetDocListData(connection, isTrade ? PRIMARY_TRADE_CODE : PRIMARY_CODE, links.Select(l => long.Parse(l).ToString()).ToArray());
                    if (ds == null || ds.Tables.Count == 0)
                    {
                        return new ServerQueryResult(null, false, "Ошибка получения списка первичных документов", "Список первичных документов не получен");
                    }
                    return new ServerQueryResult(Misc.SerializeAndCompress(ds.Tables[0]), true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения списка первичных документов. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения списка первичных документов", ex.Message);
            }
        }

        /// <summary>
        /// Содержимое файла первичного документа (D - байты файла)
        /// </summary>
        public static ServerQueryResult GetPrimaryDocument(string connectionString, string documentPath)
        {
            return PrimaryFilesFacade.GetFile(connectionString, documentPath);
        }

        /// <summary>
        /// Сервис принимает файлы первички частями
        /// </summary>
        public static ServerQueryResult CanAddPrimaryByPart()
        {
            // A constant successful answer that tells the client this service accepts uploads in
            // parts.
            return new ServerQueryResult(true, true);
        }

        /// <summary>
        /// Сохранить файл первичного документа, проверив его хэш (D - путь к файлу в хранилище)
        /// </summary>
        public static ServerQueryResult AddPrimaryDocument(string connectionString, byte[] bytes, string fileName, byte[] hash)
        {
            // The hash is checked before anything is stored; a null or empty hash skips the check.
            if (!CheckHash(bytes, hash))
            {
                Logger.Error(string.Format("Хэш файла первички {0} не совпадает. {1}", fileName, Utils.GetConnParams(connectionString)));
                return new ServerQueryResult(null, false, "Файл первичного документа передан с ошибкой", "Хэш файла не совпадает");
            }
            return PrimaryFilesFacade.AddFile(connectionString, bytes, fileName);
        }

        /// <summary>
        /// Сохранить файл первичного документа по частям: первая часть создает временный файл (D - его имя,
        /// которое передается со следующими частями), последняя - проверяет хэш и сохраняет файл в хранилище
        /// </summary>
        public static ServerQueryResult AddPrimaryDocumentByPart(string connectionString, byte[] bytes, string fileName, bool first, bool last, byte[] hash)
        {
            // For every part after the first, fileName carries the temporary path returned by the
            // first call.
            string tempFile = fileName;
            // A call that is both first and last creates the file from its one part and goes
            // straight on to storing it.
            if (first)
            {
                tempFile = FileService.SaveTemporary(connectionString, fileName, bytes);
                if (tempFile == null)
                {
                    return new ServerQueryResult(null, false, "Ошибка сохранения файла первичного документа", "Не удалось создать временный файл");
                }
            }
            else
            {
                string error = FileService.AppendFile(connectionString, tempFile, bytes);
                if (!Misc.IsStringEmpty(error))
                {
                    return new ServerQueryResult(null, false, "Ошибка сохранения файла первичного документа", error);
                }
            }
            if (!last)
            {
                // The temporary path is returned so the client can send it with the next part.
                return new ServerQueryResult(tempFile, true);
            }
            byte[] content = FileService.LoadFromPathFile(connectionString, Path.GetDirectoryName(tempFile), Path.GetFileName(tempFile));
            // The whole directory holding the temporary file is deleted before the content is
            // checked, so it is removed even when reading failed.
            Directory.Delete(Path.GetDirectoryName(tempFile), true);
            if (content == null)
            {
                return new ServerQueryResult(null, false, "Ошибка сохранения файла первичного документа", "Не удалось прочитать временный файл");
            }
            // The stored name is the temporary file's name without its extension, and the hash
            // covers the whole assembled content.
            return AddPrimaryDocument(connectionString, content, Path.GetFileNameWithoutExtension(tempFile), hash);
        }

        /// <summary>
        /// Удалить первичные документы links (через запятую) объекта objectLink и их файлы
        /// (D - упакованный протокол удаления)
        /// </summary>
        public static ServerQueryResult RemovePrimaryDocuments(string connectionString, string objectLink, string links)
        {
            try
            {
                // Ids are parsed as numbers and reformatted, so the list pasted into the IN clause
                // below holds only integers; a bad id throws and ends in the catch before anything
                // is deleted.
                string[] linkArray = links.Split(',').Select(l => long.Parse(l).ToString()).ToArray();
                // File paths are read before the delete runs, so they are still known when the
                // files are removed afterwards.
                DataSet paths = SqlHelper.ExecuteDataset(connectionString, CommandType.Text,
                    string.Format("select link_up, value from rem1_app where object = dbo.obj_id('URL_PRIMARY_IMAGE') and link_up in ({0})", string.Join(",", linkArray)),
                    Utils.ExtSqlCmdTimeout(connectionString));
                ServerQueryResult result = DocumentService.DeleteDocuments(connectionString, objectLink, linkArray, "exec [dbo].[PRIMARY_DELETE] @cTable = '#t_doc_links'");
                // Files are removed only when the records were deleted; a file that fails to go is
                // logged as a warning and does not change the returned result.
                if (result.S)
                {
                    foreach (DataRow row in paths.Tables[0].Rows)
                    {
                        ServerQueryResult removed = PrimaryFilesFacade.RemoveFile(connectionString, row["value"].ToString());
                        if (!removed.S)
                        {
                            Logger.Warn(string.Format("Файл первички {0} не удален: {1}", row["value"], removed.L));
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка удаления первичных документов {0}. {1}", links, Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка удаления первичных документов", ex.Message);
            }
        }

        /// <summary>
        /// Коллекция файлов первички в хранилище (D - SortedDictionary путь в нижнем регистре - путь)
        /// </summary>
        public static ServerQueryResult GetFilesList(string connectionString)
        {
            return PrimaryFilesFacade.GetFilesList(connectionString);
        }

        public static ServerQueryResult RemovePrimaryFile(string connectionString, string path)
        {
            return PrimaryFilesFacade.RemoveFile(connectionString, path);
        }

        private static bool CheckHash(byte[] bytes, byte[] hash)
        {
            // No hash means no check: the data is accepted as sent.
            if (hash == null || hash.Length == 0)
            {
                return true;
            }
            using (MD5 md5 = MD5.Create())
            {
                // The MD5 digest of the data must match the given hash byte for byte; a hash of
                // any other length fails.
                return md5.ComputeHash(bytes).SequenceEqual(hash);
            }
        }
    }
}
