/*
 * Returns its single TEST_ARG parameter unchanged, after checking that one parameter was passed.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("TEST_ARG")]
	public class Testplugin : IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters,1);
			return callParameters[0];
		}

		#endregion
	}
}
