/*
 * Returns the result of the inherited LastOffDocSign for the raw ACTIVE_LINKS string; unlike the
 * other offline-document plugins, it takes no DocumentList.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [CallParameters("ACTIVE_LINKS")]
	public class LastOfflineDocSign : OfflineDocPlugins, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 1);
			return LastOffDocSign((string)callParameters[0]);
		}
		#endregion
	}
}
