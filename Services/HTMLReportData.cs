/*
 * Holds generated report HTML together with a numeric processing status. The second constructor
 * accepts that status as text.
 */
using System;

namespace VALSANO.Web.SmartBudget.Services
{
    public class HTMLReportData
    {
        #region Методы
        /// <summary>
        /// Leaves Result at 0 and HTMLCode at the empty string.
        /// </summary>
        public HTMLReportData()
        {

        }
        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="html">HTML код отчёта</param>
        /// <param name="resultData">Результат обработки</param>
        public HTMLReportData(String html, Int32 resultData)
        {
            HTMLCode = html;
            Result = resultData;

        }
        /// <summary>
        ///  Конструктор для совместимости с AS3
        /// </summary>
        /// <param name="html">HTML код отчёта</param>
        /// <param name="resultData">Результат обработки</param>
        public HTMLReportData(String html, String resultData)
        {
            HTMLCode = html;
            Int32 r;
            // Text that is not an integer falls back to 0, the success code. So "-2" gives -2, but
            // "abc" or null reads as success.
            if (Int32.TryParse(resultData, out r))
                Result = r;
            else
                Result = 0;
        }
        #endregion
        #region Поля
        /// <summary>
        /// Результат обработки отчёта в том числе и не данные. 
        /// 0 - Успешная обработка
        /// -1 Ошибка обработки HTML кода
        /// -2 Данные отсутствуют
        /// </summary>
        public Int32 Result;
        /// <summary>
        /// HTML код отчёта
        /// </summary>
        public String HTMLCode = "";
        #endregion
    }
}
