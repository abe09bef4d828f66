/*
 * Does the same unpacking as AddDocSave, but calls the Exec inherited from AddDocSaveExBase: index
 * 1 becomes the Document, index 0 the argument array, and the FORM slot is not used.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ARGS, DOCUMENT, FORM")]
	public class AddDocSaveEx : AddDocSaveExBase, IPluginInterface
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
