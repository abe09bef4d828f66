/*
 * Builds a fixed modal dialog entirely in code and returns the user's choice as a DialogResult.
 * Each button carries its own result, so a click closes the form and the caller reads Yes, No or
 * Cancel from ShowDialog.
 */
using System.Drawing;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Вопрос редактора автомата: Yes - новая функция "НЕ" вокруг элемента, No - условие внутрь функции, Cancel - отмена
    /// </summary>
    public class FormDocumentSettingsOperAsk : BoundsStorableForm
    {
        public enum DialogAskMode
        {
            OperAsk
        }

        public FormDocumentSettingsOperAsk(DialogAskMode mode)
        {
            Text = "Добавление элемента условия";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 90);
            Controls.Add(new Label { Text = "Выбрана функция. Что добавить?", Location = new Point(10, 15), AutoSize = true });
            AddButton("Новую функцию \"НЕ\"", DialogResult.Yes, 10);
            AddButton("Условие в функцию", DialogResult.No, 150);
            // Registering this button as CancelButton makes Esc return Cancel as well.
            CancelButton = AddButton("Отмена", DialogResult.Cancel, 290);
        }

        Button AddButton(string text, DialogResult result, int left)
        {
            // The buttons are 130 px wide at lefts 10, 150 and 290, which leaves 10-px gaps; the
            // last one ends at 420, the client width.
            var button = new Button { Text = text, DialogResult = result, Location = new Point(left, 50), Size = new Size(130, 25) };
            Controls.Add(button);
            return button;
        }
    }
}
