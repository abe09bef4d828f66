/*
 * Plugin entry point that unpacks three positional call parameters, in the order CallParameters
 * names them, and passes them to the inherited Exec, which copies the current document with its
 * links into drafts.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Копирование текущего документа в черновики со всеми связями на уровне 0 (CopyDocLinkedToDraft)
    /// </summary>
    [CallParameters("FORM, LINK, DOC_SCHEMA")]
    public class CopyLinkedToDraft : CopyDocLinkedToDraft, IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            // The link is read with as, so a non-string becomes null, while the form and schema
            // casts throw on a wrong type.
            return Exec((FormDocList)callParameters[0], callParameters[1] as string, (DocumentSchema)callParameters[2]);
        }

        #endregion
    }
}
