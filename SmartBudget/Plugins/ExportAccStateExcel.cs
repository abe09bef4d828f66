/*
 * Passes the grid, the CODE value and the ExcelPrintParams export data to the inherited Exec and
 * returns its result; a CODE value that is not a string arrives as null.
 */
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.ExcelUtils;
using VALSANO.Web.SmartBudget.KSBase;
using KSCommon;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("GRID, CODE, EXPORT_DATA")]
	public class ExportAccStateExcel : ExportAccStateExcelBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			return Exec((UltraGrid)callParameters[0], callParameters[1] as string, (ExcelPrintParams)callParameters[2]);
		}
		#endregion

	}
}
