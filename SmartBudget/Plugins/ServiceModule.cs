/*
 * Runs the inherited Exec for the selected ids, with the list's schema, the TOOL_CODE string and
 * the ARGS array. It then clears the check marks of those ids through PluginUtils.ResetChecks.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.SQLClasses;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOC_LIST, TOOL_CODE, ACTIVE_LINKS, ARGS")]
	public class ServiceModule : ServiceModuleBase, IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 4);
			string activeLinks = callParameters[2] as string;
			string[] link = null;
			if(!Misc.IsStringEmpty(activeLinks))
				link = activeLinks.Split(',');
			// An empty or non-string links value shows a prompt to choose documents and skips both
			// Exec and the check reset.
			if(link == null)
			{
				MessageBox.Show("Выберите документы.", "Внимание", 
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return null;
			}
			DocumentList docList = (DocumentList)callParameters[0];
			// The list schema is cast to DocumentSchema, so a schema of an unrelated type throws
			// here.
			Exec((DocumentSchema)docList.Schema, callParameters[1] as string, link, callParameters[3] as string[]);
			PluginUtils.ResetChecks(docList, link);
			return null;
		}

		#endregion
	}
}
