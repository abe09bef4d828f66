/*
 * Removes aliases from a document using the string arguments passed in. A null or empty argument
 * array is logged and shown as an error. Otherwise the whole array goes to the document's
 * DelDocAlias.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин удаления алиаса из документа
    /// </summary>
    [CallParameters("ARGS, DOCUMENT")]
    public class DelDocAlias : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            string[] arguments = callParameters[0] as string[];
            // Unlike adding, any array with at least one element is accepted; its exact length is
            // not checked.
            if (arguments == null || arguments.Length == 0)
            {
                ClientLogger.Error("Не заданы аргументы вызова плагина DelDocAlias");
                MessageBox.Show("Некорректные параметры вызова модуля AddDocAlias.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            // A null parameter passes this cast and throws NullReferenceException on the call
            // below; a wrong type throws InvalidCastException.
            Document doc = (Document)callParameters[1];
            doc.DelDocAlias(arguments);

            return null;
        }

        #endregion
    }
}
