using System;
using System.Globalization;

// В пространстве VALSANO.Web.SmartBudget, а не KSPrimary: файлы, которые его вызывают, подключают и
// System.ComponentModel, где есть свой DateTimeConverter
namespace VALSANO.Web.SmartBudget
{
    /// <summary>
    /// Преобразование дат в строки форматов, которые понимает сервер
    /// </summary>
    public static class DateTimeConverter
    {
        /// <summary>Форматы дат</summary>
        public enum SmartDateFormat
        {
            /// <summary>yyyyMMdd: дата для SQL, не зависящая от настроек сервера</summary>
            KlondikeDate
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
