/*
 * Passes the DOCUMENT slot (index 1) and the ARGS array (index 0) to the inherited Exec and
 * returns its result; the FORM slot is counted by the check but not used.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ARGS, DOCUMENT, FORM")]
	public class AddDocSave : AddDocSaveBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			Document doc = (Document)callParameters[1];
			return Exec(doc, (object[])callParameters[0]);
		}
		#endregion
	}
}
