/*
 * Forwards the host FormDocList, the LINK id and the DocumentSchema to the inherited Exec and
 * returns its result; a LINK value that is not a string arrives as null.
 */
using System.Windows.Forms;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("FORM, LINK, DOC_SCHEMA")]
	public class CopyRoLinkedToDraft : CopyRoDocLinkedToDraft, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 3);
			return Exec((FormDocList)callParameters[0], callParameters[1] as string, 
				(DocumentSchema)callParameters[2]);
		}
		#endregion
	}
}
