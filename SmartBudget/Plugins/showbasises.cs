/*
 * Hands the whole call to a new ViewBasis plugin and returns its result; showbasises itself checks
 * neither the count nor the types of the parameters.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOCUMENT, ARGS")]
	public class showbasises : IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			IPluginInterface plugin = new ViewBasis();
			return plugin.Execute(callParameters);
		}
		#endregion
	}
}
