/*
 * Works like InitRaspExtendEdit but calls the inherited ExecEdit and adds the source table; the
 * first parameter's text must parse as an integer.
 */
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("NASTR_SINGLE_ORDER, VIEW_TABLE, SRC_TABLE")]
	public class RaspExtendEdit : RaspExtendEditBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			return ExecEdit(int.Parse(callParameters[0].ToString()), 
				callParameters[1] as System.Data.DataTable, callParameters[2] as System.Data.DataTable);
		}
		#endregion
	}
}
