/*
 * Calls the same OfflineDocPlugins.CheckOffDocSign as CheckOfflineDocSign, but with true as the
 * last flag, and returns whatever it produces for the given links and list.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, DOC_LIST")]
	public class UnsignOfflineDoc : OfflineDocPlugins, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			return OfflineDocPlugins.CheckOffDocSign((string)callParameters[0], (DocumentList)callParameters[1], true);
		}
		#endregion
	}
}
