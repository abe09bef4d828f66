/*
 * Sets a break reason for the documents selected in a list, and refreshes the list when the
 * setting reports success.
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
    /// Установить причину несвязываемости
    /// </summary>
    [CallParameters("ACTIVE_LINKS, DOC_LIST")]
    public class SetBreakReason : IPluginInterface
    {
        #region IPluginInterface Members
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            DocumentList list = (DocumentList)callParameters[1];

            // The schema is taken from the list itself. A false result leaves the list
            // unrefreshed, and a non-string link parameter is passed as null.
            if (BreakReasons.SetReason(list.Schema, callParameters[0] as string))
            {
                list.RefreshAsync(true);
            }
            return null;
        }
        #endregion
    }
}
