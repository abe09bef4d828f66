/*
 * Lets the user view, add and edit rows in a document's extra tables, the ones resolved from
 * aliases 2, 3 and on, each on its own tab. OnLoad copies every such table and builds a grid tab
 * whose columns are the schema fields bound to it, so edits touch only the copies. The OK callback
 * given to the shared dialog setup commits pending grid edits and replaces each document table
 * with its copy. Cancel leaves the document unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Дополнительные записи документа: строки его таблиц после основной (2, 3...), по вкладке на таблицу (название -
    /// заголовок ее грида в форме документа, колонки - ее поля формы). Записи добавляются и меняются; ОК - в документ
    /// </summary>
    public class FormAdditionalEntries : Form
    {
        private readonly Document m_document;
        /// <summary>Копии таблиц документа по алиасам, в порядке вкладок</summary>
        private readonly List<DataTable> m_tables = new List<DataTable>();
        /// <summary>
        /// Tabs are added in the same order as the copies in m_tables, so a tab's index is also its
        /// table's index.
        /// </summary>
        private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Fill };

        public FormAdditionalEntries(Document document)
        {
            m_document = document;
            var addButton = new Button { Text = "Добавить запись", AutoSize = true };
            addButton.Click += (sender, e) => AddEntry();
            Controls.Add(m_tabs);
            FormBC.InitDialog(this, "Дополнительные записи", new Size(560, 300), Save, addButton);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            List<ColumnDescription> controls = m_document.Schema.ControlsList.Cast<ColumnDescription>().ToList();
            DataTable table;
            // Probing stops at the first index whose alias gives no table, so only a contiguous
            // run is shown: with tables 2 and 4 but no 3, only table 2 gets a tab.
            for (int i = 2; (table = m_document.GetTable(m_document.Schema.ResolveAlias(i.ToString()), false)) != null; i++)
            {
                // Fields of this table are the schema controls whose alias equals the table name,
                // ignoring case.
                List<ColumnDescription> fields = controls.Where(cd => m_document.GetAlias(cd).Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase)).ToList();
                ColumnDescription grid = fields.FirstOrDefault(cd => cd.ClassName == DocumentView.GRID_CLASS);
                m_tables.Add(table.Copy());
                // The table's grid control gives the tab title, or the table name if there is no
                // grid or its title is empty. The grid itself is not a column, and fields with no
                // matching column are dropped so that binding never names a missing column.
                FormBC.AddTab(m_tabs, grid == null || grid.Title.Length == 0 ? table.TableName : grid.Title, m_tables.Last(),
                    fields.Where(cd => cd != grid && table.Columns.Contains(cd.FieldData)).Select(cd => new KeyValuePair<string, string>(cd.FieldData, cd.Title)));
            }
            // Setting DialogResult during load closes the dialog as cancelled when there are no
            // extra tables.
            if (m_tables.Count == 0)
            {
                MessageBox.Show("В документе нет таблиц дополнительных записей.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>Новая запись в таблице открытой вкладки</summary>
        private void AddEntry()
        {
            // SelectedIndex indexes m_tables directly, because tabs and copies were added in step.
            DataTable table = m_tables[m_tabs.SelectedIndex];
            table.Rows.Add(table.NewRow());
        }

        private bool Save()
        {
            foreach (DataTable table in m_tables)
            {
                // EndCurrentEdit pushes a cell that is still being edited into the table copy
                // before SmartReplace receives it. Without this, the last typed value could be
                // missed.
                BindingContext[table].EndCurrentEdit();
                m_document.SmartReplace(table.TableName, table);
            }
            return true;
        }
    }
}
