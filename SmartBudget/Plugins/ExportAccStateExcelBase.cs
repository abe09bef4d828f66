/*
 * Exports rows of an UltraGrid to Excel through CommonUtils.ExportExcel after two guards. An empty
 * grid only informs the user. A missing export code is logged as an error and reported as bad call
 * parameters. Any exception from the export is logged together with the code and shown as a
 * failure message, and null is returned in that case.
 */
using System;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.DocumentClasses; 
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Plans;
using VALSANO.Web.SmartBudget.Service;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Interaction;
using VALSANO.Web.SmartBudget.Documents.KSCore.Plugins.ExcelPrinting;
using VALSANO.Web.SmartBudget.KSBase.ExcelPrint;
using VALSANO.Web.SmartBudget.KSCommon.ExcelPrint;


namespace VALSANO.Web.SmartBudget.Plugins
{
    public class ExportAccStateExcelBase
    {
        /// <summary>
        /// code selects the export definition, and only checked rows are exported.
        /// </summary>
        protected static Object Exec(UltraGrid ultraGrid, string code, global::KSCommon.ExcelPrintParams data)
        {
            if (ultraGrid.Rows.Count == 0)
            {
                ClientLogger.Debug("Грид, не содержит строк, экспортировать в Excel нечего");
                MessageBox.Show("Нет данных для экспорта.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // The grid is checked before the code, so an empty grid produces the "no data" notice
            // even when the code is also missing.
            if (Misc.IsStringEmpty(code))
            {
                ClientLogger.Error("Нет указан код экспорта");
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return null;
            }
            try
            {
                // The "checked" argument limits the export to the rows the user ticked. Whatever
                // ExportExcel returns is passed straight back to the caller.
                return CommonUtils.ExportExcel(ultraGrid, code, "checked", data);
            }
            catch (Exception ex)
            {
                // The exception is caught here and not rethrown, so a failed export ends with a
                // message box and a null result.
                ClientLogger.Error(string.Format("Ошибка при выводе {0} в Excel. ", code), ex);
                MessageBox.Show("Не удалость вывести данные в Excel.", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return null;
        }
    }
}
