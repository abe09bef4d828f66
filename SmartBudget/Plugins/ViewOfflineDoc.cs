/*
 * Hands the ACTIVE_LINKS string and the DocumentList to the inherited Exec and returns its result;
 * the string cast throws if the first slot holds another type.
 */
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, DOC_LIST")]
	public class ViewOfflineDoc : ViewOfflineDocBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			return Exec((string)callParameters[0], (DocumentList)callParameters[1]);
		}
		#endregion
	}
}
