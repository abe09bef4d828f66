using System;
using System.Globalization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Даты в тексте SQL-запросов и в форматах, которые понимает сервер
    /// </summary>
    public static class DateTimeConverter
    {
        /// <summary>Форматы дат</summary>
        public enum SmartDateFormat
        {
            /// <summary>yyyyMMdd: дата для SQL, не зависящая от настроек сервера</summary>
            KlondikeDate
        }

        /// <summary>Дата в формате базы: yyyy-MM-dd HH:mm:ss.fff</summary>
        public static string ConvertDBDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Дата date в текущем формате клиента (как ее дает ToShortDateString) - в формате format
        /// </summary>
        public static string ConvertYMD(string date, SmartDateFormat format)
        {
            return DateTime.Parse(date, CultureInfo.CurrentCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
