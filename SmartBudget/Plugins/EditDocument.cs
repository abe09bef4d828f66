/*
 * Plugin entry point that passes the active links, schema, document list and owning form, in
 * CallParameters order, to the inherited Exec. Only the links parameter tolerates a non-string
 * value, which becomes null; the other casts throw on a wrong type.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Редактирование отмеченных документов списка (или активного): формы документов
    /// </summary>
    [CallParameters("ACTIVE_LINKS, DOC_SCHEMA, DOC_LIST, FORM")]
    public class EditDocument : EditDocumentBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 4);
            return Exec(callParameters[0] as string, (IDocumentSchema)callParameters[1], (IDocumentList)callParameters[2], (Form)callParameters[3]);
        }
    }
}
