/*
 * Calls bStringfDS on the DOCUMENT parameter with the ARGS slot as a string array (null if it is
 * not one) and returns null.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ARGS, DOCUMENT")]
	public class bStringfDS : IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			Document doc = (Document)callParameters[1];
			doc.bStringfDS(callParameters[0] as string[]);
			return null;
		}

		#endregion
	}
}
