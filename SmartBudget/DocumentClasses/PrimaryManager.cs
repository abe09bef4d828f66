/*
 * Moves primary-document files between the client and the service. LoadPrimaryDocument fetches a
 * file by its service name and writes it to a unique local file. AddPrimaryDocument uploads a
 * local file, whole or in parts, depending on what the service reports. Both return a ServerResult
 * and turn exceptions into a failed result instead of throwing.
 */
using System;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;
using System.IO;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    public static class PrimaryManager
    {
        public static ServerResult LoadPrimaryDocument(String[] fileData)
        {
            // fileData[0] is the name on the service and fileData[1] the base for the local name;
            // an empty service name fails before any service call.
            if (Misc.IsStringEmpty(fileData[0]))
                return ServiceWrapper.GetResultObject(null, false, "Не задано имя файла первичного документа", "Не задано имя файла первичного документа");
            ServerGetResult service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (!service.S)
                return service;
            ServerQueryResult res = service.Service.GetPrimaryDocument(SmartClientSettings.ConnectionString, fileData[0]);
            service = null;
            if (!res.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения первичного документа на сервисе: {0}", res.L));
                return res;
            }
            FileStream stream = null;
            try
            {
                String outputFile = Utils.GetUniqueFileName(fileData[1]);

                stream = new FileStream(outputFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                byte[] fileContent = res.D as byte[];

                stream.Write(fileContent, 0, fileContent.Length);
                // On success D is switched from the downloaded bytes to the written file's path.
                res.D = outputFile;
            }
            catch (Exception e)
            {
                ClientLogger.Error(String.Format("Ошибка при записи файла {0}. ", fileData[0]), e);
                return ServiceWrapper.GetResultObject(null, e);
            }
            finally
            {
                // The stream is closed on both the success and the failure path.
                if (stream != null)
                    stream.Close();
            }
            return res;
        }

        // передача файла первичного документа на сервис
        /// <summary>Размер части файла, передаваемой за один вызов APDBP</summary>
        private const int PART_SIZE = 512 * 1024;

        /// <summary>
        /// Передает файл первичного документа в хранилище сервиса: частями (APDBP), если сервис их принимает (CAPBP),
        /// иначе целиком (AdPD); сервис сверяет хэш файла. D результата - путь к файлу в хранилище
        /// </summary>
        public static ServerResult AddPrimaryDocument(KSSmartService service, string fileName)
        {
            try
            {
                // The hash is computed over the whole file once and sent with every call.
                byte[] hash = Misc.GetHashFromFile(fileName);
                ServerQueryResult byPart = service.CanAddPrimaryByPart();
                // The whole-file call is used when the capability query fails or its D is anything
                // other than boolean true.
                if (!byPart.S || !true.Equals(byPart.D))
                    return service.AddPrimaryDocument(SmartClientSettings.ConnectionString, File.ReadAllBytes(fileName), fileName, hash);
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // первая часть создает на сервисе временный файл, его имя передается со следующими частями;
                    // последняя сохраняет файл в хранилище
                    string partName = fileName;
                    bool first = true;
                    while (true)
                    {
                        // Each part holds up to PART_SIZE bytes. A 1,200,000-byte file goes as
                        // 524,288, 524,288 and 151,424 bytes, with the third marked last. An empty
                        // file goes as one zero-length part that is both first and last.
                        byte[] part = new byte[Math.Min(PART_SIZE, stream.Length - stream.Position)];
                        stream.Read(part, 0, part.Length);
                        bool last = stream.Position == stream.Length;
                        ServerQueryResult res = service.AddPrimaryDocumentByPart(SmartClientSettings.ConnectionString, part, partName, first, last, hash);
                        // A failed part stops the upload and its result is returned; the last
                        // part's result is the final one.
                        if (!res.S || last)
                            return res;
                        partName = (string)res.D;
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.Error(String.Format("Ошибка передачи файла первичного документа {0}. ", fileName), e);
                return ServiceWrapper.GetResultObject(null, e);
            }
        }
    }
}
