/*
 * Moves data within a document by calling its MoveCandidates with exactly two string arguments.
 * Any other argument list is logged and shown as an error before the document is touched.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин переноса данных в ГК "Перенос из Графы 9 ПД в ГК Граф. 6/8/9"
    /// </summary>
    [CallParameters("DOCUMENT, ARGS")]
    public class MoveCandidates : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // The cast comes before the argument check, so a parameter that is not a Document
            // throws even when the arguments would be rejected.
            Document doc = (Document)callParameters[0];
            string[] args = callParameters[1] as string[];
            if (args == null || args.Length != 2)
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(
                    "Некорректные аргументы вызова модуля (arguments == null && arguments.Length != 2)");

                MessageBox.Show("Некорректные аргументы вызова модуля.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            // The two arguments are passed in their given order; for example, {"a","b"} becomes
            // MoveCandidates("a","b").
            doc.MoveCandidates(args[0], args[1]);
            return null;
        }

        #endregion
    }
}
