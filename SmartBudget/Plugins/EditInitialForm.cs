/*
 * Passes the ACTIVE_LINKS value (null when it is not a string) and the DocumentList to the
 * inherited Exec, returning whatever that produces.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, DOC_LIST")]
	public class EditInitialForm : EditInitialFormBase, IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			return Exec(callParameters[0] as string, (DocumentList)callParameters[1]);
		}

		#endregion
	}
}
