/*
 * Shows the basis documents for one table of a document in a modal form. The table index is the
 * first element of an object array in the second parameter, which is parsed from its string form.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Модуль просмотра оснований
    /// </summary>
    [CallParameters("DOCUMENT, ARGS")]
    public class ViewBasis : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Выполнение модуля просмотра оснований
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Результат работы модуля</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            IDocument doc = (IDocument)callParameters[0];

            // The log line is written before the arguments are checked, so the object code is
            // recorded even for calls that fail below.
            ClientLogger.Debug(string.Format(
                "Просмотр оснований {0}.", doc.Schema.ObjectCode));

            object[] arguments = callParameters[1] as object[];
            // The nested array goes through the same count check as the outer parameters; a string
            // array also passes the as-cast above because of array covariance.
            PluginUtils.CheckCallParameters(arguments, 1);
            // ToString and then int.Parse accept a boxed int or a numeric string; for example, 2
            // or "2" gives index 2, while "x" throws FormatException.
            int tableIndex = int.Parse(arguments[0].ToString());

            FormBasis formBasis = new FormBasis(doc, tableIndex);
            formBasis.ShowDialog();

            return null;
        }

        #endregion
    }
}
