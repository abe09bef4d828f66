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
        /// <summary>
        /// fileData[0] is the server file name and fileData[1] the local target. On success D holds
        /// the local path written instead of the content.
        /// </summary>
        public static ServerResult LoadPrimaryDocument(String[] fileData)
        {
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
                // The requested local name passes through GetUniqueFileName before the file is
                // opened.
                String outputFile = Utils.GetUniqueFileName(fileData[1]);

                stream = new FileStream(outputFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                byte[] fileContent = res.D as byte[];

                stream.Write(fileContent, 0, fileContent.Length);
                res.D = outputFile;
            }
            catch (Exception e)
            {
                ClientLogger.Error(String.Format("Ошибка при записи файла {0}. ", fileData[0]), e);
                return ServiceWrapper.GetResultObject(null, e);
            }
            finally
            {
                // The stream is closed on every path, including a failed write.
                if (stream != null)
                    stream.Close();
            }
            return res;
        }
    }
}
