/*
 * Unloads signs for the local documents selected in a list. It forwards the link string, the list
 * form and the document list to the shared base routine. Execute checks the parameter count and
 * returns the routine's result.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Changers;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Выгрузка признаков для локальных документов.
    /// </summary>
    [CallParameters("ACTIVE_LINKS, FORM, DOC_LIST")]
    public class UndoAnaliticSigns : UndoAnaliticSignsBase, IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Выполнение плагина
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Результат работы плагина</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);

            // A non-string link parameter becomes null, while form or list parameters of the wrong
            // type throw on their casts.
            return UndoAnaliticSignsBase.Exec((callParameters[0] as string), 
                        (FormDocList)callParameters[1], 
                        (DocumentList)callParameters[2]);
        }
        #endregion
    }
}
