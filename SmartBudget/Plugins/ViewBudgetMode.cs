/*
 * Opens the budget-mode form for a document with up to three string arguments. Missing arguments
 * become an empty array, and more than three arguments are logged and refused.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин просмотра режимов вычислений
    /// Полнота бюджета
    /// </summary>
    [CallParameters("DOCUMENT, ARGS")]
    public class ViewBudgetMode : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            // This debug line is written before the parameter check, so it also appears for calls
            // that fail.
            ClientLogger.Debug("Вызов плагин счета бюджета");

            PluginUtils.CheckCallParameters(callParameters, 2);
            // A null or non-string-array parameter becomes an empty array, so the form always
            // receives a non-null array.
            string[] args = callParameters[1] as string[] ?? new string[] { };

            // Zero to three arguments are accepted; for example, four arguments are logged with
            // the count 4 and refused.
            if (args.Length > 3)
            {
                ClientLogger.Error(string.Format(
                    "Количество параметров вызова плагина в ARGS неверно == {0}.", args.Length));

                MessageBox.Show("Неверные парметры вызова модуля.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            FormBudgetMode modeForm = new FormBudgetMode(
                (IDocument)callParameters[0], args);
            modeForm.ShowDialog();

            return null;
        }

        #endregion
    }
}
