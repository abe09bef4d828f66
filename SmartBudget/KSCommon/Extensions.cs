using System;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Методы расширения клиента
    /// </summary>
    public static class Extensions
    {
        /// <summary>Номер строки координат (0 - для координат без строки)</summary>
        public static int GetRowNum(this IDataCoordinates coord)
        {
            var multiRow = coord as MultiRowCoord;
            return multiRow == null ? 0 : multiRow.RowNum;
        }

        /// <summary>Линки без пустых и отрицательных (локальных)</summary>
        public static string[] FilterNegativeLinks(this string[] links)
        {
            return Utils.FilterNegativeLinks(links);
        }

        /// <summary>Новое имя временного файла с расширением данного</summary>
        public static string GetUniqueFileName(this string baseName)
        {
            return Utils.GetUniqueFileName(baseName);
        }

        /// <summary>Код объекта торговых операций</summary>
        public static bool IsTrade(this string objectCode)
        {
            return objectCode != null && objectCode.IndexOf("TRADE", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }
}
