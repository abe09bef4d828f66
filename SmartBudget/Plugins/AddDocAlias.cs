/*
 * Adds an alias to a document from exactly six string arguments. Execute checks the call array
 * against two expected parameters and then validates the first one. A valid array is passed whole
 * to the document's AddDocAlias. An invalid one is logged, with separate messages for null and for
 * a wrong count, and the user sees one error box.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин добавления алиаса в документ
    /// </summary>
    [CallParameters("ARGS, DOCUMENT")]
    public class AddDocAlias : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // The as-cast turns a parameter that is not a string array into null, so it reaches
            // the error branch instead of throwing.
            string[] arguments = callParameters[0] as string[];
            if (arguments == null || arguments.Length != 6)
            {
                if (arguments == null)
                {
                    ClientLogger.Error("Ошибка вызова плагина AddDocAlias. args == null");
                }
                else
                {
                    ClientLogger.Error("Ошибка вызова плагина AddDocAlias. Неверное число параметров args");
                }
                MessageBox.Show("Некорректные параметры вызова модуля.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            // A second parameter that is not a Document is skipped without a message; the method
            // returns null either way.
            Document doc = callParameters[1] as Document;
            if (doc != null)
            {
                doc.AddDocAlias(arguments);
            }

            return null;
        }

        #endregion
    }
}
