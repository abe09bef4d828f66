/*
 * Starts the desktop client: it loads the startup arguments, tests the web service and SQL
 * connection, then opens the main form online or offline. A successful test records the
 * credentials as known to work. A failed test shows the reason, then either exits or goes on
 * offline, as the login result allows.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSCore;

namespace VALSANO.Web.SmartBudget
{
    /// <summary>
    /// Запуск клиента: параметры запуска, настройки, проверка соединения, главная форма
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Параметры запуска читаются до первого обращения к SmartClientSettings: они заменяют пользователя, базу и сервер
            StartupArguments.Load();

            LoginResult result = LoginManager.TestConnection();
            bool offline = false;
            if (result.SqlConnectResult == SqlConnectResult.Success)
            {
                SmartClientSettings.SaveConnectionString();
            }
            else
            {
                offline = result.AllowOffline;
                // The warning icon marks a start that goes on offline; the error icon marks a
                // start that ends here.
                MessageBox.Show(GetErrorMessage(result) + (offline ? "\n\nПрограмма будет запущена в автономном режиме." : ""),
                    "SmartBudget", MessageBoxButtons.OK, offline ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
                if (!offline)
                {
                    // Leaving Main without Application.Run ends the program.
                    return;
                }
            }
            Application.Run(new FormMain(offline));
        }

        /// <summary>
        /// Причина, по которой не удалось соединиться
        /// </summary>
        private static string GetErrorMessage(LoginResult result)
        {
            // Checks run from the outermost failure inward: an unreachable web service is reported
            // before any SQL error, and a rejected login before other SQL failures.
            if (!result.WebServiceAccessible)
            {
                return string.Format("Нет соединения с веб-сервисом {0}.\n{1}", SmartClientSettings.AppServer, result.WebServiceAccessErrorMessage);
            }
            if (result.SqlConnectResult == SqlConnectResult.LoginFailed)
            {
                return string.Format("Неверное имя пользователя или пароль.\n{0}", result.SqlConnectErrorMessage);
            }
            return string.Format("Не удалось установить соединение с SQL-сервером {0}.\n{1}", SmartClientSettings.SqlServer, result.SqlConnectErrorMessage);
        }
    }
}
