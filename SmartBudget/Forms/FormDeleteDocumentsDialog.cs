/*
 * Asks which of the selected documents to delete. Every button closes the dialog with OK and
 * stores its own action in DeleteAction, so callers must read DeleteAction rather than
 * DialogResult. Cancel and closing from the title bar both leave None.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Выбор, какие из выбранных документов удалять: локальные, на сервере или все
    /// </summary>
    public class FormDeleteDocumentsDialog : Form
    {
        public FormDeleteDocumentsDialog()
        {
            // Stays None when the window is closed without pressing a button.
            DeleteAction = DeleteDocumentsAction.None;
            Text = "Удаление документов";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(440, 90);
            Controls.Add(new Label { Text = "Среди выбранных документов есть локальные и сохраненные на сервере. Какие удалить?", Location = new Point(10, 10), Size = new Size(420, 30) });
            // The four buttons are 100 px wide with a 5 px gap, giving left edges 10, 115, 220 and
            // 325.
            AddButton("Локальные", DeleteDocumentsAction.LocalOnly, 10);
            AddButton("На сервере", DeleteDocumentsAction.ServerOnly, 115);
            AddButton("Все", DeleteDocumentsAction.All, 220);
            // Esc clicks this button, which still returns OK but records None.
            CancelButton = AddButton("Отмена", DeleteDocumentsAction.None, 325);
        }

        /// <summary>Выбранное действие; None - отмена</summary>
        public DeleteDocumentsAction DeleteAction { get; private set; }

        private Button AddButton(string text, DeleteDocumentsAction action, int left)
        {
            var button = new Button { Text = text, Location = new Point(left, 50), Size = new Size(100, 28), DialogResult = DialogResult.OK };
            // Each lambda captures the action of its own call.
            button.Click += (s, e) => DeleteAction = action;
            Controls.Add(button);
            return button;
        }
    }
}
