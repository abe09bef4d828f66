/*
 * Exports a list grid to Excel through CommonUtils.ExportExcel, passing the schema's object code,
 * the LsDocument checkbox column key and caller-supplied print parameters.
 */
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSCommon;
using KSCommon;
using Infragistics.Win.UltraWinGrid;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class PrintListBase
    {
        protected static object Exec(UltraGrid ultraGrid, DocumentSchema schema, ExcelPrintParams exportData)
        {
            return CommonUtils.ExportExcel(ultraGrid, schema.ObjectCode, LsDocument.CHECKED_KEY, exportData);
        }
    }
}
