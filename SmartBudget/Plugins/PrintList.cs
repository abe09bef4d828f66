/*
 * Plugin entry point that passes a grid, a document schema and Excel export parameters, in
 * CallParameters order, to the inherited Exec and returns its result. Each cast throws if the
 * caller supplies another type.
 */
using Infragistics.Win.UltraWinGrid;
using KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Печать отмеченных строк грида окна состояния (FormState) в Excel
    /// </summary>
    [CallParameters("GRID, DOC_SCHEMA, EXPORT_DATA")]
    public class PrintList : PrintListBase, IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            return Exec((UltraGrid)callParameters[0], (DocumentSchema)callParameters[1], (ExcelPrintParams)callParameters[2]);
        }

        #endregion
    }
}
