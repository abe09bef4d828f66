/*
 * Shows FormInfo as a modal dialog and disposes of it on close through the using block; it reads
 * no parameters and returns null.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("")]
	public class Info : IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			using (FormInfo fi = new FormInfo())
			{
				fi.ShowDialog();
			}
			return null;
		}

		#endregion
	}
}
