/*
 * Passes the ACTIVE_LINKS string and the DocumentList to the shared OfflineDocPlugins.SignOffDoc
 * and returns its result; a non-string first slot throws on the cast.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, DOC_LIST")]
	public class SignOfflineDoc : OfflineDocPlugins, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			return OfflineDocPlugins.SignOffDoc((string)callParameters[0], (DocumentList)callParameters[1]);
		}
		#endregion
	}
}
