/*
 * Runs a main-form menu command selected by a key. The first parameter names a form, which is
 * looked up among the application's open forms. A failed lookup or a missing form shows a warning
 * and stops. The form is then cast to the main form, and the key switches its MDI display between
 * tabbed and default.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Вызов команды меню главной формы
    /// </summary>
    [CallParameters("FORM, KEY")]
    public class FormMenuCommand : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Выполнение плагина
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Результат работы плагина</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            Form form;
            try
            {
                // The catch turns any exception from the lookup into the same warning as a form
                // that is not found.
                form = Application.OpenForms[callParameters[0] as string];
            }
            catch
            {
                MessageBox.Show(String.Format("Формы {0} не существует.", callParameters[0]),
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            if (form == null)
            {
                MessageBox.Show(String.Format("Формы {0} не существует.", callParameters[0]),
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // This is a direct cast, so an open form of any other class throws
            // InvalidCastException here.
            FormMain f = (FormMain)form;
            // A key that matches no case, including a null key, falls through the switch and
            // changes nothing.
            switch (callParameters[1] as string)
            {
                case "v_navigator":                    
                    break;
                case "mds_default":
                    f.ShowMDITabbed(false);
                    break;
                case "mds_tabbed":
                    f.ShowMDITabbed(true);
                    break; 
            }
            
            return null;
        }
        #endregion
    }
}
