/*
 * Picks several files and one shared note; after OK the caller reads FileNames and Comment. OK
 * stays disabled until a selection lists at least one file, and each new selection replaces the
 * whole list.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Выбор файлов первичных документов и общего для них примечания (AddMultiPrimary): по документу на файл
    /// </summary>
    public class FormMultiPrimary : Form
    {
        private readonly ListBox m_files = new ListBox();
        private readonly TextBox m_comment = new TextBox();
        private readonly Button m_ok = new Button();

        public FormMultiPrimary()
        {
            Text = "Добавление первичных документов";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 320);

            var select = new Button { Text = "Выбрать файлы...", Width = 150, Dock = DockStyle.Top };
            select.Click += (s, e) => SelectFiles();
            m_files.Dock = DockStyle.Fill;
            m_files.HorizontalScrollbar = true;
            var comment = new Label { Text = "Примечание:", Dock = DockStyle.Bottom, Height = 20 };
            m_comment.Dock = DockStyle.Bottom;

            // Right-to-left flow: Cancel, added first, sits rightmost and OK sits to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Отмена", Width = 100, DialogResult = DialogResult.Cancel };
            m_ok.Text = "OK";
            m_ok.Width = 100;
            m_ok.DialogResult = DialogResult.OK;
            // Enabled only by SelectFiles once files are listed.
            m_ok.Enabled = false;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(m_ok);
            AcceptButton = m_ok;
            CancelButton = cancel;

            // The list is added first, so the controls added after it take their edges: the select
            // button at the top, then from the bottom the buttons, the comment box and its label.
            // The list fills what is left.
            Controls.Add(m_files);
            Controls.Add(select);
            Controls.Add(comment);
            Controls.Add(m_comment);
            Controls.Add(buttons);
        }

        /// <summary>Выбранные файлы (полные пути); null - не выбрано ни одного</summary>
        public string[] FileNames
        {
            // Returns null rather than an empty array when nothing is listed.
            get { return m_files.Items.Count == 0 ? null : m_files.Items.Cast<string>().ToArray(); }
        }

        /// <summary>Примечание первичных документов</summary>
        public string Comment
        {
            get { return m_comment.Text; }
        }

        private void SelectFiles()
        {
            using (var dialog = new OpenFileDialog { Title = "Файлы первичных документов", Multiselect = true })
            {
                // Cancelling the file dialog keeps the previous list.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                m_files.Items.Clear();
                m_files.Items.AddRange(dialog.FileNames);
                // Enabled whenever the list is non-empty.
                m_ok.Enabled = m_files.Items.Count > 0;
            }
        }
    }
}
