using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Первичные документы: в списке документов - список прикрепленных к отмеченным, в списке первичных - просмотр
    /// </summary>
    [CallParameters("DOC_SCHEMA, ACTIVE_LINKS, FORM")]
    public class ViewPrimaryDocument : ViewPrimaryDocumentBase, IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            return Exec((IDocumentSchema)callParameters[0], callParameters[1] as string, (FormDocList)callParameters[2]);
        }

        #endregion
    }
}
