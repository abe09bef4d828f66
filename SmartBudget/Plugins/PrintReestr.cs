/*
 * Prints a register for the selected documents by passing the comma-separated links and the
 * document schema to the shared base routine, and returns its result.
 */
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Печать реестра
    /// </summary>
    [CallParameters("ACTIVE_LINKS, DOC_SCHEMA")]
    public class PrintReestr : PrintReestrBase, IPluginInterface
    {
        #region IPluginInterface Members
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // A non-string link parameter arrives as null, and a schema of the wrong type throws
            // on the cast.
            return PrintReestrBase.Exec(
                callParameters[0] as string,
                (DocumentSchema)callParameters[1]);
        }
        #endregion
    }
}
