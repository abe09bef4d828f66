/*
 * Starts an asynchronous copy, in LinkCopy mode, of the document whose id arrives in the LINK
 * slot, through the host FormDocList.
 */
using System.Windows.Forms;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("FORM, LINK, DOC_SCHEMA")]
	public class CopyRoLinked : IPluginInterface
	{
		#region IPluginInterface Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			string docId = callParameters[1] as string;
			// With no id, the user gets a prompt to pick a document and nothing is copied; the
			// DOC_SCHEMA slot is never read by this class.
			if(KSTV.Misc.IsStringEmpty(docId))
			{
				MessageBox.Show("Выберите документ для копирования.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return null;
			}
			FormDocList host = (FormDocList)callParameters[0];
			host.CopyDocumentAsync(docId, LinkCopyMode.LinkCopy);
			return null;
		}

		#endregion
	}
}
