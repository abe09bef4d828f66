/*
 * Opens the document settings dialog for the object code passed as the only parameter. A missing
 * or empty code is logged and shown as an error instead.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Settings;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Админ -> Настройка документов
    /// </summary>
    [CallParameters("CODE")]
    public class ShowDocumentSettings : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            // The as-cast turns a non-string parameter into null, which is checked here together
            // with empty values.
            string code = callParameters[0] as string;
            if (Misc.IsStringEmpty(code))
            {
                ClientLogger.Error("Не инициализированы или неверное количество аргументов вызова.");
                MessageBox.Show("Некорректные аргументы вызова модуля.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            // The dialog is modal, so Execute returns null only after the user closes the settings
            // form.
            FormDocumentSettings form = new FormDocumentSettings(code);
            form.ShowDialog();

            return null;
        }
        #endregion
    }
}
