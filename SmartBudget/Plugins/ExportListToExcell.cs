/*
 * Exports a grid to Excel by passing the grid and the document schema to the shared base routine,
 * and returns that routine's result.
 */
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин экспорта данных: Сальдо и обороты
    /// </summary>
    [CallParameters("GRID, DOC_SCHEMA")]
    public class ExportListToExcell : ExportListToExcelBase, IPluginInterface
    {
        #region IPluginInterface Members
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // Both direct casts throw InvalidCastException when a parameter has another type.
            return ExportListToExcelBase.Exec((UltraGrid)callParameters[0], (DocumentSchema)callParameters[1]);
        }
        #endregion
    }
}
