/*
 * Casts the only call parameter to Document and returns whatever the inherited Exec produces for
 * it.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOCUMENT")]
	public class InitAccOthers : InitAccOthersBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 1);
			return Exec((Document)callParameters[0]);
		}
		#endregion
	}
}
