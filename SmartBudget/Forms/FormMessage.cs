using System.Drawing;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Окно ожидания: заголовок и текст, пока идет работа в фоне; закрывает его тот, кто ее запустил
    /// </summary>
    public class FormMessage : Form
    {
        public FormMessage(string caption, string text)
        {
            Name = "FormMessage";
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 80);
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = text });
        }
    }
}
