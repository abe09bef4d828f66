/*
 * Opens FormScannerInput as a modal dialog built over the DOC_LIST parameter and returns null once
 * it closes; this class creates no documents itself.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Forms;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOC_LIST")]
	public class ScannerInput : IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 1);
			FormScannerInput fsIn = new FormScannerInput((DocumentList)callParameters[0]);
			fsIn.ShowDialog();
			return null;
		}
		#endregion
	}
}
