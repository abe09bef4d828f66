/*
 * Opens a modal FormState in BoState mode with the fixed id "-1"; it reads no call parameters and
 * returns null.
 */
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("")]
	public class BOExecShow : IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			FormState fs = new FormState("-1", StateMode.BoState);
			fs.ShowDialog();
			return null;
		}
		#endregion
	}
}
