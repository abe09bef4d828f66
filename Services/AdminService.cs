/*
 * Runs administrative maintenance for complex administrators and keeps a shared cache version
 * counter. MakeWork checks the caller's rights first. It then works in a fixed order: it bumps the
 * counter stored in web configuration, empties the application's temp folder and, if asked,
 * compares primary document files on disk with the paths recorded in the database.
 * CheckCacheVersion reads the same counter, so a bump made by MakeWork tells clients to discard
 * their cache. RemovePrimaryFiles deletes a client-chosen list of those files one at a time
 * through PrimaryService.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Microsoft.ApplicationBlocks.Data;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class AdminService
    {
        /// <summary>
        /// Key of the web configuration setting that holds the cache version integer read and
        /// written by MakeWork and CheckCacheVersion.
        /// </summary>
        private const string CACHE_SETTING = "CacheCounter";

        public static bool IsComplexAdmin(string cS)
        {
            UserData data = Utils.GetUserData(cS);
            // Missing user data for the connection is treated as not an administrator.
            if(data == null) return false;
            return data.IsComplexAdmin;
        }
        /// <summary>
        /// Очистить кэш
        /// </summary>
        /// <param name="clearUserCache">Если true очистить кэш клиента</param>
        /// <param name="clearTemporary">Очистить директорию временных файлов</param>
        /// <param name="checkPrimary">Вернуть коллекцию первички, которая отсутствует на диске</param>
        /// <returns></returns>
        public static ServerQueryResult MakeWork(string connectionString, bool clearUserCache, bool clearTemporary, bool checkPrimary)
        {
            // Callers without complex-admin rights get a successful result with no data, and none
            // of the tasks run.
            if (!IsComplexAdmin(connectionString))
                return new ServerQueryResult(null, true);

            try
            {
                if (clearUserCache)
                {
                    // Raising the stored version makes CheckCacheVersion report the new value to
                    // any client holding an older one; for example, 4 becomes 5 and a client
                    // sending 4 is told 5.
                    int val = GetCacheValue();
                    SetCacheValue(connectionString, val + 1);
                }

                // ClearTemporaryFiles logs and swallows its own errors, so a failed cleanup still
                // lets the primary check run and the overall result stay successful.
                if (clearTemporary)
                    ClearTemporaryFiles(connectionString);

                if (checkPrimary)
                {
                    // Only this branch returns data. On success the DataSet is serialized and
                    // compressed in place of the raw object; on failure the error text gets a
                    // context prefix.
                    ServerQueryResult res = CheckPrimaryList(connectionString);
                    if (res.S)
                        res.D = Misc.SerializeAndCompress(res.D);
                    else
                        res.L = string.Format("Ошибка получения коллекции файлов первички. {0}", res.L);

                    return res;
                }

                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка выполнения административных задач. {0}", Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        private static int GetCacheValue()
        {
            // A missing, empty or non-numeric setting counts as version 0, so the first bump
            // stores 1.
            string strVal = Utils.GetWebConfigSettingValue(CACHE_SETTING);
            if (Misc.IsStringEmpty(strVal))
                return 0;

            int val;
            if (!int.TryParse(strVal, out val))
                return 0;

            return val;
        }

        private static void SetCacheValue(string connectionString, int val)
        {
            // A failed write is only logged, and callers carry on as if the counter had changed.
            if (!Utils.SetWebConfigSettingValue(CACHE_SETTING, val.ToString()))
                Logger.Error(string.Format("Ошибка записи в  настройку {0} значения {1}. {2}", CACHE_SETTING, val, Utils.GetConnParams(connectionString)));
        }

        private static void ClearTemporaryFiles(string connectionString)
        {
            // Needs a live HTTP request, because the path is mapped through HttpContext.Current.
            // Only the temp folder under the application root is cleared, which can differ from
            // FileService.TemporaryDirectory when TMP or TEMP is set.
            string tempPath = HttpContext.Current.Server.MapPath(FileService.TEMP_DIR);
            try
            {
                if (!Directory.Exists(tempPath))
                {
                    Logger.Debug("Папка временных файлов не существует. Очищать нечего." + Utils.GetConnParams(connectionString));
                    return ;
                }
                // Subfolders are deleted recursively first, then loose files. The first failure
                // ends the loop, leaves the rest in place and is only logged.
                string[] dirs = Directory.GetDirectories(tempPath);
                foreach (string dir in dirs)
                {
                    DirectoryInfo d = new DirectoryInfo(dir);
                    d.Delete(true);
                }

                string[] files = Directory.GetFiles(tempPath);
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка очистки временных файлов. {0}", Utils.GetConnParams(connectionString)), e);
            }
        }

        /// <summary>
        /// Проверить версию кэша
        /// </summary>
        /// <param name="version"></param>
        /// <returns>-1 если ошибка, 0 если версии совпали, значение кэша на сервере, если клиенту надо сбросить уже имеющийся кэш</returns>
        public static ServerQueryResult CheckCacheVersion(string connectionString, int version)
        {
            try
            {
                // Server 5 and client 3 returns 5 so the client resets. Client 7 makes the server
                // store 7 and return 0. Equal versions return 0.
                int res = GetCacheValue();
                if (res > version)
                    return new ServerQueryResult(res, true);
                if (res < version)
                    SetCacheValue(connectionString, version);

                return new ServerQueryResult(0, true);
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка проверки версии кэша. {0}", Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(-1, false, "", e.Message);
            }
        }

        /// <summary>
        /// Возвращает коллекцию первичных документов, которые есть в файловой системе, но отсутствуют в БД
        /// </summary>
        /// <returns>сериализованный и сжатый DataSet</returns>
        private static ServerQueryResult CheckPrimaryList(string connectionString)
        {
            ServerQueryResult res = PrimaryService.GetFilesList(connectionString);
            if (!res.S)
                return res;

            // Keys are compared with normalized database paths; the values hold the path text
            // written to the result.
            SortedDictionary<string, string> filesList = (SortedDictionary<string, string>)res.D;
            // Fetches the distinct stored path values for the object id that dbo.obj_id returns
            // for URL_PRIMARY_IMAGE, using the extended command timeout.
            DataSet rem1Data = SqlHelper.ExecuteDataset(connectionString,
                CommandType.Text,
                "declare @obj int set @obj = dbo.obj_id('URL_PRIMARY_IMAGE') select distinct value as path from rem1_app where object=@obj order by path asc", Utils.ExtSqlCmdTimeout(connectionString));

            char[] trimChars = new char[] { Path.DirectorySeparatorChar };
            // The result table has path, nofile and nodb columns; only path and nodb are filled
            // here.
            DataSet resData = new DataSet();
            resData.Tables.Add("files");
            resData.Tables[0].Columns.Add("path");
            resData.Tables[0].Columns.Add("nofile");
            resData.Tables[0].Columns.Add("nodb");

            resData.AcceptChanges();
            DataRowCollection rowCol = rem1Data.Tables[0].Rows;
            string path; 
            for (int i = 0; i < rowCol.Count; i++)
            {
                // Each database path is trimmed of spaces, then of leading and trailing directory
                // separators, and lower-cased before lookup, so " \Docs\A.pdf " becomes
                // "docs\a.pdf". Matching entries are dropped, leaving files that exist on disk but
                // not in the database.
                path = rowCol[i]["path"].ToString().Trim().Trim(trimChars).ToLower();
                if (filesList.ContainsKey(path))
                    filesList.Remove(path);
            }

            foreach (string path1 in filesList.Keys)
            {
                // Each remaining file becomes one row with nodb set to 1.
                DataRow newRow = resData.Tables[0].NewRow();
                newRow["path"] = filesList[path1];
                newRow["nodb"] = "1";
                resData.Tables[0].Rows.Add(newRow);
            }

            resData.AcceptChanges();

            return new ServerQueryResult(resData, true);
        }

        public static ServerQueryResult RemovePrimaryFiles(string connectionString, byte[] compressedPaths)
        {
            try
            {
                // The payload is unpacked into an array of paths; a bad payload throws and is
                // reported through the catch.
                string[] paths = Misc.UnPackData<string[]>(compressedPaths);
                for (int i = 0; i < paths.Length; i++)
                {
                    // Files are removed in order and the loop stops at the first failure,
                    // returning that result; files removed before it stay removed.
                    ServerQueryResult qres = PrimaryService.RemovePrimaryFile(connectionString, paths[i]);
                    if (!qres.S)
                    {
                        Logger.Error(string.Format("Ошибка удаления первичного документа. {0}. {1}", Utils.GetConnParams(connectionString), qres.L));
                        return qres;
                    }
                }

                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка удаления первичных файлов. {0}. ", Utils.GetConnParams(connectionString)), e);
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }
    }
}
