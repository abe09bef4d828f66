/*
 * Splits ACTIVE_LINKS on commas and passes the whole id array, together with the host FormDocList,
 * to the inherited ExecCopy, returning its result.
 */
using System;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, FORM")]
	public class CopyBoToPp : CopyBoToPpBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			string activeLinks = callParameters[0] as string;
			string[] link = null;
			if(!KSTV.Misc.IsStringEmpty(activeLinks))
				link = activeLinks.Split(',');
			activeLinks = null;
			// An empty or non-string links value leaves link null, so the copy is skipped, an
			// error is logged and null is returned.
			if(link == null || link.Length == 0)
			{
				ClientLogger.Error("Невозможно выполнить AccStateShow. Не инициализированы линки.");
				return null;
			}
			return ExecCopy((FormDocList)callParameters[1], link);
		}
		#endregion
	}
}
