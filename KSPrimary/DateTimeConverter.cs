using System;
using System.Globalization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Даты в тексте SQL-запросов
    /// </summary>
    public static class DateTimeConverter
    {
        /// <summary>Дата в формате базы: yyyy-MM-dd HH:mm:ss.fff</summary>
        public static string ConvertDBDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
