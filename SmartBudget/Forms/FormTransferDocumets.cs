using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Перенос документов других организаций на сервер: документы списка (локальные - с их значениями из кэша)
    /// сохраняются на сервере с контролем, результат - в строке документа. Открытие файла в MS Word вызывает и
    /// электронный прием (FormEDE)
    /// </summary>
    public partial class FormTransferDocumets : Form
    {
        private const string RESULT_COLUMN = "result";

        private readonly string[] m_links;
        private readonly Hashtable m_docs;
        private readonly DataGridView m_grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
        private readonly Button m_saveButton = new Button { Text = "Сохранить", AutoSize = true };

        /// <summary>Документы docs (линк - документ) отмеченных строк links списка docList схемы schema</summary>
        public FormTransferDocumets(DocumentList docList, IDocumentSchema schema, string[] links, Hashtable docs)
        {
            m_links = links;
            m_docs = docs;
            Name = "FormTransferDocumets";
            Text = "Перенос документов на сервер";
            ClientSize = new Size(640, 300);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            ColumnDescription[] columns = schema.DocListColumns.Cast<ColumnDescription>().Where(c => !Misc.IsStringEmpty(c.FieldData)).ToArray();
            foreach (ColumnDescription column in columns)
            {
                m_grid.Columns.Add(column.FieldData, column.Title);
            }
            m_grid.Columns.Add(RESULT_COLUMN, "Результат");
            foreach (string link in links)
            {
                // значения колонок - из строки документа в списке
                int row = Enumerable.Range(0, docList.GetDocumentsCount()).FirstOrDefault(i => docList.GetRowLink(i) == link);
                m_grid.Rows.Add(columns.Select(c => (object)docList.GetText(c.FieldData, row)).Concat(new object[] { "" }).ToArray());
            }

            m_saveButton.Click += saveButton_Click;
            var closeButton = new Button { Text = "Закрыть", AutoSize = true, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { closeButton, m_saveButton });
            Controls.Add(m_grid);
            Controls.Add(new Label { Dock = DockStyle.Top, Text = String.Format("Документов для переноса: {0}", links.Length) });
            Controls.Add(buttons);
            CancelButton = closeButton;
        }

        /// <summary>Сохранен на сервере хотя бы один документ</summary>
        public bool HasSavedDocuments { get; private set; }

        /// <summary>Список уже обновлен: сохранение документа списка обновляет и список</summary>
        public bool ListUpdated
        {
            get { return HasSavedDocuments; }
        }

        /// <summary>
        /// Сохраняет на сервере с контролем каждый документ, у которого есть локальные значения; серверный без них
        /// переносить не нужно
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            m_saveButton.Enabled = false;
            for (int i = 0; i < m_links.Length; i++)
            {
                var doc = (Document)m_docs[m_links[i]];
                string result;
                if (!doc.IsCached)
                {
                    result = "Документ уже на сервере";
                }
                else if (!doc.LoadValues())
                {
                    result = "Документ не загружен";
                }
                else
                {
                    object link = doc.AddDocSaveEx(null);
                    result = link == null ? "Не сохранен" : String.Format("Сохранен, линк {0}", link);
                    HasSavedDocuments |= link != null;
                }
                m_grid.Rows[i].Cells[RESULT_COLUMN].Value = result;
            }
        }

        /// <summary>Открывает файл (html-протокол) в MS Word</summary>
        public static void OpenWithWord(string fileName)
        {
            try
            {
                Process.Start("winword.exe", string.Format("\"{0}\"", fileName));
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка открытия файла {0} в MS Word", fileName), ex);
                MessageBox.Show(string.Format("Не удалось открыть файл в MS Word. {0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
