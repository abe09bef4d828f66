/*
 * Plugin entry point that hands the links string and the list form, in CallParameters order, to
 * the inherited Exec, which deletes the checked documents, and returns Exec's result.
 */
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Удаление отмеченных документов (первичных - вместе с их файлами)
    /// </summary>
    [CallParameters("ACTIVE_LINKS, FORM")]
    public class DeleteDocuments : DeleteDocumentsBase, IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            return Exec(callParameters[0] as string, (FormDocList)callParameters[1]);
        }

        #endregion
    }
}
