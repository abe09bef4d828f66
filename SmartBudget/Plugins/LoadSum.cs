/*
 * Forwards the document, the ARGS array and two coordinates to the inherited Exec; each coordinate
 * slot arrives as null when its value does not implement IDataCoordinates.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOCUMENT, ACTIVE_GRID_COORD, ARGS, CUR_COORD")]
	public class LoadSum : LoadSumBase, IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 4);
			return Exec((Document)callParameters[0], callParameters[1] as IDataCoordinates, 
				(object[])callParameters[2], callParameters[3] as IDataCoordinates);
		}
		#endregion
	}
}
