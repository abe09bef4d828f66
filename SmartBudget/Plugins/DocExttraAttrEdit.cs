/*
 * Opens a modal FormBasis over the document's active coordinate. Its numbers and aliases come from
 * the string arguments, and the window title is set before it is shown.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOCUMENT, ARGS")]
	public class DocExttraAttrEdit:IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters,2);
			Document doc = (Document)callParameters[0];
			string[] parameters = (string[])callParameters[1];
            // With more than four arguments, index 3 is the description alias and index 4 the code
            // alias; with exactly four, index 3 becomes the code alias and the description alias
            // is empty.
            string descrAlias = parameters.Length > 4 ? parameters[3] : "";
            string codeAlias = parameters.Length > 4 ? parameters[4] : parameters[3];
			// Indexes 1 and 2 go through int.Parse, which throws on non-numeric text.
			FormBasis fb = new FormBasis(doc, int.Parse(parameters[1]), 
				parameters[0], int.Parse(parameters[2]), descrAlias, codeAlias, doc.GetActiveCoord());
            fb.Text = "Реквизиты";
			fb.ShowDialog();
			return null;
		}

		#endregion
	}
}
