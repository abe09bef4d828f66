/*
 * Shows the break reasons for the documents selected in a list, passing the link string and the
 * document schema to the break-reason display.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSDial.QueryObjects;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Просмотр причины несвязываемости
    /// </summary>
    [CallParameters("ACTIVE_LINKS, DOC_SCHEMA")]
    public class ViewBreakReason : IPluginInterface
    {
        #region IPluginInterface Members
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            DocumentSchema schema = (DocumentSchema)callParameters[1];

            // No selection check is made here: a non-string or missing link parameter is passed on
            // as null.
            BreakReasons.Show(schema, callParameters[0] as string);
            return null;
        }
        #endregion
    }
}
