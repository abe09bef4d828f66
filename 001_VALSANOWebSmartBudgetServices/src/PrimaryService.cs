using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Сервис первичных документов (файлов, прикрепленных к документам)
    /// </summary>
    public static class PrimaryService
    {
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
    }
}
