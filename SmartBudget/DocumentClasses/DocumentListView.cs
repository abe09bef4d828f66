/*
 * Shows a copy of a document list's data in an UltraGrid and keeps the two in sync both ways. Init
 * copies the list table, turns the check column into a bool column and reorders the columns; Draw
 * binds the grid and sets column visibility and captions. Changes from the list arrive through
 * OnAfterAddRow and SetValue and are written with m_updating raised. Because of that flag,
 * Table_ColumnChanged, which reports user edits through CellChange, ignores them. Refresh repeats
 * Init and Draw on the grid already in use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Вид списка документов: копия данных списка в гриде. Видны колонка отметки (флажок) и колонки списка из
    /// схемы с их заголовками; изменение ячейки передается в список (CellChange), изменения списка - в грид
    /// </summary>
    public class DocumentListView
    {
        private readonly DocumentList m_list;
        private UltraGrid m_grid;
        private DataTable m_table;
        /// <summary>Идет запись из списка - не передавать ее обратно</summary>
        private bool m_updating;

        public DocumentListView(DocumentList list)
        {
            m_list = list;
        }

        /// <summary>Изменение ячейки грида пользователем</summary>
        public event ColumnHandler CellChange;

        /// <summary>
        /// Берет данные списка; колонка отметки - логическая
        /// </summary>
        public void Init()
        {
            // Works on a copy, so the grid never edits the list table directly, and changes go
            // back only through CellChange.
            m_table = m_list.GetDataTableCopy();
            DataColumn text = m_table.Columns[DocumentList.CHECKED_COLUMN];
            // A check column stored as text is replaced by a bool column at the same ordinal. The
            // old column is renamed first so the new one can take its name, and each value becomes
            // true only for the string "1". The old column is then dropped.
            if (text != null && text.DataType != typeof(bool))
            {
                int ordinal = text.Ordinal;
                text.ColumnName = "_" + text.ColumnName;
                DataColumn check = m_table.Columns.Add(DocumentList.CHECKED_COLUMN, typeof(bool));
                foreach (DataRow row in m_table.Rows)
                {
                    row[check] = Convert.ToString(row[text]) == "1";
                }
                m_table.Columns.Remove(text);
                check.SetOrdinal(ordinal);
            }
            // Порядок колонок: отметка, колонки списка из схемы, остальные (скрытые)
            var order = new List<string> { DocumentList.CHECKED_COLUMN };
            foreach (ColumnDescription cd in m_list.Schema.DocListColumns)
            {
                order.Add(cd.FieldData);
            }
            // Moves each named column to the next free position. A column already placed earlier
            // has an Ordinal below index and stays where it is, so index counts only the columns
            // actually moved. For example, order [check, A, B] with A missing puts check at 0 and
            // B at 1.
            int index = 0;
            foreach (string name in order)
            {
                if (m_table.Columns.Contains(name) && m_table.Columns[name].Ordinal >= index)
                {
                    m_table.Columns[name].SetOrdinal(index++);
                }
            }
            // Accepting changes makes the converted values the baseline. The handler is attached
            // afterwards, so the conversion writes above are not reported.
            m_table.AcceptChanges();
            m_table.ColumnChanged += Table_ColumnChanged;
        }

        /// <summary>
        /// Отображает список в гриде container
        /// </summary>
        public void Draw(Control container)
        {
            m_grid = (UltraGrid)container;
            m_grid.DataSource = m_table;
            var titles = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ColumnDescription cd in m_list.Schema.DocListColumns)
            {
                titles[cd.FieldData] = cd.Title;
            }
            var helpers = new[] { DocumentList.ANALITIC_COLUMN, DocumentList.LEVELS_COLUMN, DocumentList.LOCAL_DOC_COLUMN };
            UltraGridBand band = m_grid.DisplayLayout.Bands[0];
            for (int i = 0; i < band.Columns.Count; i++)
            {
                UltraGridColumn column = band.Columns[i];
                if (column.Key.Equals(DocumentList.CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                {
                    column.Style = ColumnStyle.CheckBox;
                    column.Header.Caption = "";
                    column.CellActivation = Activation.AllowEdit;
                    column.CellClickAction = CellClickAction.Edit;
                    continue;
                }
                string title;
                // When the schema has titles, only titled columns are shown. With no titles at
                // all, everything is shown except the three helper columns listed above.
                column.Hidden = titles.Count > 0 ? !titles.TryGetValue(column.Key, out title) : Array.IndexOf(helpers, column.Key) >= 0;
                if (titles.TryGetValue(column.Key, out title))
                {
                    column.Header.Caption = title;
                }
                // Other cells can be activated but not edited, so only the check box produces
                // CellChange.
                column.CellActivation = Activation.ActivateOnly;
            }
        }

        /// <summary>Координаты активной строки грида; null - нет активной строки</summary>
        public IDataCoordinates GetActiveCoord()
        {
            if (m_grid == null || m_grid.ActiveRow == null)
            {
                return null;
            }
            // An empty field means the coordinate names the whole active row.
            return new MultiRowCoord(DocumentList.TABLE_ALIAS, "", m_grid.ActiveRow.ListIndex);
        }

        /// <summary>В список добавлена строка</summary>
        public bool OnAfterAddRow(IDataCoordinates coord)
        {
            // Returns true even when nothing is shown. The new row takes no values from coord and
            // starts unchecked.
            if (!IsShown())
            {
                return true;
            }
            m_updating = true;
            DataRow row = m_table.NewRow();
            row[DocumentList.CHECKED_COLUMN] = false;
            m_table.Rows.Add(row);
            m_updating = false;
            return true;
        }

        /// <summary>В списке изменено значение</summary>
        public bool SetValue(IDataCoordinates coord, object value)
        {
            int rowNum = coord.GetRowNum();
            // Rows out of range and unknown columns are ignored but still reported as handled
            // (true).
            if (!IsShown() || rowNum >= m_table.Rows.Count || !m_table.Columns.Contains(coord.Field))
            {
                return true;
            }
            if (coord.Field.Equals(DocumentList.CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
            {
                // The list keeps the mark as text while the grid column is bool, so only "1"
                // becomes true.
                value = Convert.ToString(value) == "1";
            }
            m_updating = true;
            try
            {
                m_table.Rows[rowNum][coord.Field] = value ?? DBNull.Value;
            }
            finally
            {
                // The flag is cleared in finally, so a failing assignment does not leave the view
                // ignoring later user edits.
                m_updating = false;
            }
            return true;
        }

        /// <summary>Список перезагружен - показываем его заново</summary>
        public void Refresh()
        {
            if (m_grid == null || m_grid.IsDisposed)
            {
                return;
            }
            Init();
            Draw(m_grid);
        }

        /// <summary>Список показан в гриде, а вызов - из потока грида (при загрузке в фоне вид обновит Refresh)</summary>
        private bool IsShown()
        {
            // InvokeRequired excludes calls from a background loading thread. Those writes are
            // skipped, and Refresh redraws later.
            return m_table != null && m_grid != null && !m_grid.IsDisposed && !m_grid.InvokeRequired;
        }

        private void Table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (m_updating || CellChange == null)
            {
                return;
            }
            object value = e.ProposedValue;
            if (e.Column.ColumnName.Equals(DocumentList.CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
            {
                // Reverses SetValue's conversion: true is sent as "1" and anything else as "0".
                value = value is bool && (bool)value ? "1" : "0";
            }
            // The row number is the row's index in the copied table, found with IndexOf.
            CellChange(new MultiRowCoord(DocumentList.TABLE_ALIAS, e.Column.ColumnName, m_table.Rows.IndexOf(e.Row)), value);
        }
    }
}
