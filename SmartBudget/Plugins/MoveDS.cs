/*
 * Calls MoveDS on the host FormDocList with the first call argument and the first selected id,
 * after checking that both exist.
 */
using System;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("ACTIVE_LINKS, FORM, ARGS")]
	public class MoveDS : IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			string activeLinks = callParameters[0] as string;
			string[] link = null;
			if(!KSTV.Misc.IsStringEmpty(activeLinks))
				link = activeLinks.Split(',');
			activeLinks = null;
			// Both guards log an error and return null. With links "7,9" and arguments {"3"},
			// MoveDS("3", "7") runs and "9" is ignored.
			if(link == null || link.Length == 0)
			{
				ClientLogger.Error("Невозможно выполнить MoveDS. Не инициализированы линки.");
				return null;
			}
			string[] newDSId = callParameters[2] as string[];
			if(newDSId == null || newDSId.Length == 0)
			{
				ClientLogger.Error("Невозможно выполнить MoveDS. Не указаны аргументы вызова.");
				return null;
			}
			FormDocList host = (FormDocList)callParameters[1];
			host.MoveDS(newDSId[0], link[0]);
			return null;
		}
		#endregion
	}
}
