/*
 * About box. The constructor builds a label with the running assembly's version, the version
 * reported by the web service at SmartClientSettings.AppServer, and that address, plus one OK
 * button. The server is queried synchronously while the form is being built, so a slow server
 * delays the dialog. A failed query is logged and shown as text instead of throwing.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// О программе: версии программы и сервера
    /// </summary>
    public class FormInfo : Form
    {
        public FormInfo()
        {
            Name = "FormInfo";
            Text = "О программе";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 160);

            var info = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(12),
                Text = string.Format("SmartBudget\n\nВерсия программы: {0}\nВерсия сервера: {1}\nВеб-сервис: {2}",
                    Assembly.GetExecutingAssembly().GetName().Version, GetServerVersion(), SmartClientSettings.AppServer)
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // Added before the bottom-docked button, so the button keeps its strip and the label
            // fills the rest.
            Controls.Add(info);
            Controls.Add(ok);
            AcceptButton = ok;
            // Enter and Esc both close the dialog with OK.
            CancelButton = ok;
        }

        /// <summary>Версия веб-сервиса (GV); она не требует соединения с базой данных</summary>
        private static string GetServerVersion()
        {
            try
            {
                // A new service object is created for each call.
                return new KSSmartService(SmartClientSettings.AppServer).GetVersion();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Не удалось получить версию сервера", ex);
                // Any exception is replaced with this text in place of the version.
                return "нет соединения с сервером";
            }
        }
    }
}
