/*
 * Splits the comma-separated ACTIVE_LINKS string and, when there is at least one id, opens a modal
 * FormState for the first id in LsState mode; otherwise it logs an error and returns null.
 */
using System;
using System.Windows.Forms;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS")]
	public class AccStateShow : IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 1);
			string activeLinks = callParameters[0] as string;
			string[] link = null;
			if(!KSTV.Misc.IsStringEmpty(activeLinks))
				link = activeLinks.Split(',');
			activeLinks = null;
			// link stays null when the value was empty or not a string. With "12,15", only "12" is
			// shown.
			if(link == null || link.Length == 0)
			{
				ClientLogger.Error("Невозможно выполнить AccStateShow. Не инициализированы линки.");
				return null;
			}
			FormState fs = new FormState(link[0], StateMode.LsState);
			fs.ShowDialog();
			return null;
		}
		#endregion
	}
}
