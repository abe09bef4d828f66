/*
 * Sets an additional attribute on a document from exactly two string arguments, which are passed
 * in order to the document's SetAddAttr. Any other argument list is logged and shown as an error,
 * and the document is left unchanged.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин установки указанного аттрибута указанному ключу
    /// </summary>
    [CallParameters("DOCUMENT, ARGS")]
    public class SetAddAttr : IPluginInterface
    {   
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // The document is cast before the arguments are checked, so a wrong document type
            // throws even when the arguments are invalid.
            Document document = (Document)callParameters[0];
            string[] arguments = callParameters[1] as string[];
            if (arguments == null || arguments.Length != 2)
            {
                ClientLogger.Error("Неверное число аргументов вызова плагина SetAddAttr");
                MessageBox.Show("Некорректные параметры вызова модуля.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            // The first argument is passed as the first parameter of SetAddAttr and the second as
            // its second; for example, {"K","V"} becomes SetAddAttr("K","V").
            document.SetAddAttr(arguments[0], arguments[1]);
            return null;
        }

        #endregion
    }
}
