/*
 * Parses the text of the first parameter as an integer and passes it to the inherited ExecInit
 * with the view table, which is null if not a DataTable.
 */
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [CallParameters("NASTR_SINGLE_ORDER, VIEW_TABLE")]
	public class InitRaspExtendEdit : RaspExtendEditBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			return ExecInit(int.Parse(callParameters[0].ToString()), callParameters[1] as System.Data.DataTable);
		}
		#endregion
	}
}
