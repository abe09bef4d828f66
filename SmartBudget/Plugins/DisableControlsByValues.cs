/*
 * Passes the document and three of the string arguments to MacroCommand.DisableControlsByValues
 * and returns its result; fewer than four arguments logs an error and returns null.
 */
using System;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOCUMENT, ARGS")]
	public class DisableControlsByValues : IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 2);
			Document doc = (Document) callParameters[0];
			string[] prm = (string[]) callParameters[1];
			if (prm.Length < 4)
			{
				ClientLogger.Error(String.Format("Не достаточно аргументов для вызова плагина DisableControlsByValues[{0}]", prm.Length));
				return null;
			}
			// The order changes on the way: prm[3] goes first, then prm[0] and prm[1]. prm[2] is
			// not passed but still counts toward the minimum of four.
			return MacroCommand.DisableControlsByValues(doc, prm[3], prm[0], prm[1]);
		}
		#endregion
	}
}
