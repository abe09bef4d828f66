/*
 * Deletes local documents selected in a document list by delegating to the shared base routine.
 * Execute checks the call arguments, forwards the link string and the list, and returns the
 * routine's result.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Удаление локальных документов. Только для архивных.
    /// </summary>
    [CallParameters("ACTIVE_LINKS, DOC_LIST")]
    public class DeleteLocalDocuments : DeleteLocalDocumentsBase, IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // A non-string link parameter arrives as null, while a list of the wrong type throws
            // on the cast.
            return DeleteLocalDocumentsBase.Exec(
                callParameters[0] as string,
                (DocumentList)callParameters[1]);
        }

        #endregion
    }
}
