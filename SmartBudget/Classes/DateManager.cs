using System;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Рабочая дата сервера, получаемая один раз (GDt) для проверки дат документов
    /// </summary>
    public class DateManager
    {
        private static DateManager s_instance;

        private DateManager()
        {
        }

        /// <summary>Рабочая дата сервера; null - не получена</summary>
        public DateTime? WorkDate { get; private set; }

        public static DateManager GetDateManager()
        {
            return s_instance ?? (s_instance = new DateManager());
        }

        /// <summary>Получает рабочую дату с сервера</summary>
        public void GetData()
        {
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (!sgr.S)
            {
                return;
            }
            ServerQueryResult result = sgr.Service.GetDateTime(SmartClientSettings.ConnectionString);
            if (result.S && result.D is DateTime)
            {
                WorkDate = (DateTime)result.D;
            }
        }
    }
}
