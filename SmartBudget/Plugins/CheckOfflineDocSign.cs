/*
 * Hands the ACTIVE_LINKS string and the DocumentList to the shared
 * OfflineDocPlugins.CheckOffDocSign with false as the last flag; UnsignOfflineDoc makes the same
 * call with true.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, DOC_LIST")]
	public class CheckOfflineDocSign : OfflineDocPlugins, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			return OfflineDocPlugins.CheckOffDocSign((string)callParameters[0], (DocumentList)callParameters[1], false);
		}
		#endregion
	}
}
