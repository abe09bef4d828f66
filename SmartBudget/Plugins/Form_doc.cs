/*
 * Builds a DocumentSchema from the first string argument, loads it with a progress display, and
 * shows a new document of that schema in a small, fixed-size modal FormDocument.
 */
using System.Windows.Forms;
using System.Drawing;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.SQLClasses;
using VALSANO.Web.SmartBudget.Service;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ARGS")]
	public class Form_doc : IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 1);
			string[] args = (string[])callParameters[0];
			DocumentSchema paySchema = new DocumentSchema(args[0]);
			ObjectManager manager = ObjectManager.PrepareManager(paySchema);
			manager.LoadWithProgress();
			manager = null;
			// The document uses id "0", as the new documents in AddMultiPrimary do, but is given
			// no DocumentList.
			Document payDocument = new Document(paySchema, "0", null);
			Form fp = new FormDocument(payDocument, true);
			// A fixed 320 by 250 size, a fixed dialog border and no maximize box keep the window
			// at this size.
			fp.Size = new Size(320,250);
			fp.MaximizeBox = false;
			fp.FormBorderStyle = FormBorderStyle.FixedDialog;
			fp.ShowDialog();
			return null;
		}

		#endregion
	}
}
