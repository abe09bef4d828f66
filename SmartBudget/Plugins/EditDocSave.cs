/*
 * Unpacks the call for the inherited Exec and returns its result: the FORM slot as a FormDocument
 * (null if it is another type), the DOCUMENT slot and the ARGS array.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ARGS, DOCUMENT, FORM")]
	public class EditDocSave : EditDocSaveBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			FormDocument form = callParameters[2] as FormDocument;
			return Exec(form, (Document)callParameters[1], (object[])callParameters[0]);
		}
		#endregion
	}
}
