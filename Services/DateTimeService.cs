/*
 * Reads and writes a user's working date. The date comes from a stored NASTR_WORK_DATE setting
 * parsed with the ru-RU culture, and falls back to the database server's clock when that setting
 * is empty or cannot be parsed. GetDateTime logs any failure and returns it as an unsuccessful
 * ServerQueryResult instead of throwing.
 */
using System;
using System.Data;
using System.Globalization;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Рабочая дата пользователя: установленная им (настройка NASTR_WORK_DATE) или текущая дата сервера БД
    /// </summary>
    public static class DateTimeService
    {
        private const string WORK_DATE_OBJECT = "NASTR_WORK_DATE";
        private const string WORK_DATE_FIELD = "DATE_VALUE";
        private static readonly CultureInfo m_culture = new CultureInfo("ru-RU");

        public static ServerQueryResult GetDateTime(string connectionString)
        {
            try
            {
                DateTime date;
                string workDate = SqlCommon.GetUserObjectPropertyValue(connectionString, WORK_DATE_OBJECT, WORK_DATE_FIELD);
                // Both the empty case and a parse failure fall through to the server clock, so a
                // malformed stored value never surfaces as an error.
                if (Misc.IsStringEmpty(workDate) || !DateTime.TryParse(workDate, m_culture, DateTimeStyles.None, out date))
                {
                    date = Convert.ToDateTime(SqlHelper.ExecuteScalar(connectionString, CommandType.Text, "select getdate()", Utils.ExtSqlCmdTimeout(connectionString)));
                }
                return new ServerQueryResult(date, true);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка получения даты. {0}", Utils.GetConnParams(connectionString)), ex);
                return new ServerQueryResult(null, false, "Ошибка получения даты", ex.Message);
            }
        }

        public static ServerQueryResult SetDateTime(string connectionString, string dateTime)
        {
            DateTime date;
            if (!DateTime.TryParse(dateTime, m_culture, DateTimeStyles.None, out date))
            {
                return new ServerQueryResult(null, false, "Неверный формат даты", string.Format("Неверный формат даты [{0}]", dateTime));
            }
            // The value is written in a day-first pattern that matches the ru-RU parse used by
            // GetDateTime.
            bool saved = SqlCommon.SetObjectPropertyValue(connectionString, WORK_DATE_OBJECT, WORK_DATE_FIELD, date.ToString("dd.MM.yyyy HH:mm:ss"));
            // The parsed date is returned even when saving fails; the second argument tells the
            // caller whether it was stored.
            return new ServerQueryResult(date, saved, saved ? "" : "Ошибка установки даты", saved ? "" : "Дата не сохранена");
        }
    }
}
