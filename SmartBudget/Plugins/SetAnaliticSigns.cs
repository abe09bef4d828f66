/*
 * Sets signs for the documents selected in a list by delegating to the shared base routine. The
 * routine receives the link string, the list form and a code string from the third parameter.
 * Execute checks the parameter count and returns the routine's result.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Changers;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Расстановка признаков.
    /// </summary>
    [CallParameters("ACTIVE_LINKS, FORM, CODE")]
    public class SetAnaliticSigns : SetAnaliticSignsBase, IPluginInterface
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

            // Both string parameters use as-casts and arrive as null when they have another type;
            // only the form cast throws.
            return SetAnaliticSignsBase.Exec((callParameters[0] as string),
                        (FormDocList)callParameters[1],
                        (callParameters[2] as string));
        }
        #endregion
    }
}
