/*
 * A single dialog class serves three modes, chosen when it is constructed. Sort and Search edit
 * the operParams rows the caller passes in, and the caller reads OperParams back after ShowDialog;
 * Total only adds up numeric cells from the data rows. Each button's action runs on click, and its
 * DialogResult then closes the modal form. Sort pairs grid row i with OperParams[i], and Search
 * pairs grid row i with OperParams[i + 1]. Any code that moves rows must therefore move the
 * parameter rows as well, as MoveRow does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Режим формы FormDocumentSettingsReferUtils
    /// </summary>
    public enum ReferFormMode
    {
        Sort,
        Total,
        Search
    }

    /// <summary>
    /// Сортировка, итоги и поиск по колонкам грида. Параметры (OperParams): сортировка - {направление: empty, up, down;
    /// заголовок; индекс колонки}, порядок строк - порядок сортировки; итоги - {empty, заголовок, индекс колонки в
    /// строках данных, ...}; поиск - строка 0 {нажатая кнопка: searchButton, selectButton; назад; от текущей строки;
    /// точное совпадение}, далее по колонке {заголовок, ключ, условие: "", =, &lt;&gt;; значение}
    /// </summary>
    public class FormDocumentSettingsReferUtils : BoundsStorableForm
    {
        /// <summary>
        /// Stored direction codes, parallel by index to m_directionNames: "empty" is shown as "",
        /// "up" as По возрастанию, "down" as По убыванию.
        /// </summary>
        static readonly string[] m_directions = { "empty", "up", "down" };
        static readonly string[] m_directionNames = { "", "По возрастанию", "По убыванию" };
        readonly ReferFormMode m_mode;
        readonly DataGridView m_grid = new DataGridView();
        readonly FlowLayoutPanel m_buttons = ButtonPanel.Create();
        /// <summary>
        /// Search flag i is read from and written to operParams[0][i + 1].
        /// </summary>
        readonly CheckBox[] m_searchFlags = new CheckBox[3];

        /// <summary>
        /// In Total mode, cols serves as the operParams list: one row per summed column.
        /// </summary>
        public FormDocumentSettingsReferUtils(List<string[]> cols, List<string[]> data)
            : this(ReferFormMode.Total, cols, data)
        {
        }

        public FormDocumentSettingsReferUtils(ReferFormMode mode, List<string[]> operParams, List<string[]> data)
        {
            m_mode = mode;
            // Search writes into these same arrays, so the caller's rows change even if the dialog
            // is cancelled after a save. Sort replaces the list with new arrays on OK.
            OperParams = operParams;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(600, 320);
            m_grid.Dock = DockStyle.Fill;
            m_grid.AllowUserToAddRows = m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Controls.Add(m_grid);
            Controls.Add(m_buttons);
            m_grid.Columns.Add("caption", "Колонка");
            m_grid.Columns[0].ReadOnly = true;
            switch (mode)
            {
                case ReferFormMode.Sort:
                    Text = "Сортировка";
                    m_grid.Columns.Add("direction", "Сортировка (щелчок - сменить)");
                    m_grid.Columns[1].ReadOnly = true;
                    // The direction column is read-only, so a click cycles its value instead of
                    // opening an editor.
                    m_grid.CellClick += (s, e) => Cycle(e, m_directionNames);
                    foreach (string[] param in operParams)
                    {
                        // A code that is not in m_directions gives IndexOf -1, which Math.Max
                        // turns into 0 and shows as "". For example, "up" gives index 1 and shows
                        // По возрастанию.
                        m_grid.Rows.Add(param[1], m_directionNames[Math.Max(0, Array.IndexOf(m_directions, param[0]))]);
                    }
                    AddButton("Отмена", DialogResult.Cancel, null);
                    AcceptButton = AddButton("ОК", DialogResult.OK, SaveSort);
                    AddButton("Вниз", DialogResult.None, () => MoveRow(1));
                    AddButton("Вверх", DialogResult.None, () => MoveRow(-1));
                    break;
                case ReferFormMode.Total:
                    Text = "Итоги";
                    m_grid.Columns.Add("total", "Сумма");
                    m_grid.ReadOnly = true;
                    foreach (string[] param in operParams)
                    {
                        // param[2] is the column's index in each data row; int.Parse throws when
                        // it is not a whole number.
                        int index = int.Parse(param[2]);
                        // Cells that are not numbers are skipped, and a column with no numbers
                        // shows "" instead of 0. For example, "1,5", "abc" and "2" under a
                        // comma-decimal culture give 3,5.
                        decimal[] numbers = data.Select(row => Number(row[index])).Where(v => v.HasValue).Select(v => v.Value).ToArray();
                        m_grid.Rows.Add(param[1], numbers.Length == 0 ? "" : numbers.Sum().ToString(CultureInfo.CurrentCulture));
                    }
                    // Enter and Esc both close the dialog with OK.
                    AcceptButton = CancelButton = AddButton("Закрыть", DialogResult.OK, null);
                    break;
                case ReferFormMode.Search:
                    Text = "Поиск";
                    m_grid.Columns.Add("condition", "Условие (щелчок - сменить)");
                    m_grid.Columns[1].ReadOnly = true;
                    m_grid.CellClick += (s, e) => Cycle(e, new[] { "", "=", "<>" });
                    m_grid.Columns.Add("value", "Значение");
                    // Row 0 holds the pressed button and the flags, not a column, so it is
                    // skipped. Here the caption is param[0], while in Sort and Total mode it is
                    // param[1].
                    foreach (string[] param in operParams.Skip(1))
                    {
                        m_grid.Rows.Add(param[0], param[2] ?? "", param[3] ?? "");
                    }
                    string[] flags = { "Назад", "От текущей строки", "Точное совпадение" };
                    AddButton("Отмена", DialogResult.Cancel, null);
                    AddButton("Отметить", DialogResult.OK, () => SaveSearch("selectButton"));
                    AcceptButton = AddButton("Найти", DialogResult.OK, () => SaveSearch("searchButton"));
                    for (int i = 0; i < flags.Length; i++)
                    {
                        // A flag counts as set when its stored string is non-empty; SaveSearch
                        // writes it back as "1" or "".
                        m_searchFlags[i] = new CheckBox { Text = flags[i], AutoSize = true, Checked = !String.IsNullOrEmpty(operParams[0][i + 1]) };
                        m_buttons.Controls.Add(m_searchFlags[i]);
                    }
                    break;
            }
        }

        /// <summary>Параметры формы (при OK - измененные)</summary>
        public List<string[]> OperParams { get; private set; }

        /// <summary>Число в ячейке грида (итоги); null - не число</summary>
        static decimal? Number(string text)
        {
            decimal value;
            // The current culture is tried first, then the invariant culture. Under a
            // comma-decimal culture, "1.5" fails the first parse and the invariant parse gives
            // 1.5.
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        Button AddButton(string text, DialogResult result, Action action)
        {
            // A null action attaches no click handler, so the button only closes the dialog
            // through its DialogResult.
            Button button = m_buttons.AddButton(text, action == null ? null : new EventHandler((s, e) => action()));
            button.DialogResult = result;
            return button;
        }

        /// <summary>Щелчок по ячейке второй колонки: следующее значение из values</summary>
        void Cycle(DataGridViewCellEventArgs e, string[] values)
        {
            // Only the second column cycles; header clicks, which have RowIndex -1, are ignored.
            if (e.ColumnIndex != 1 || e.RowIndex < 0)
            {
                return;
            }
            DataGridViewCell cell = m_grid.Rows[e.RowIndex].Cells[1];
            // The value moves one step forward and wraps around. With { "", "=", "<>" }, "<>"
            // (index 2) gives (2 + 1) % 3 = 0, which is "". A value not in the list gives -1 + 1 =
            // 0, the first item.
            cell.Value = values[(Array.IndexOf(values, Convert.ToString(cell.Value)) + 1) % values.Length];
        }

        void MoveRow(int step)
        {
            DataGridViewRow row = m_grid.CurrentRow;
            // With no current row, or a move past either end, index falls out of range and nothing
            // changes.
            int index = row == null ? -1 : row.Index + step;
            if (index < 0 || index >= m_grid.Rows.Count)
            {
                return;
            }
            m_grid.Rows.Remove(row);
            m_grid.Rows.Insert(index, row);
            m_grid.CurrentCell = row.Cells[0];
            // index - step is the row's old position. For example, moving row 2 up gives index 1,
            // so OperParams[2] is taken out and inserted at 1, keeping the list in step with the
            // grid.
            string[] param = OperParams[index - step];
            OperParams.RemoveAt(index - step);
            OperParams.Insert(index, param);
        }

        void SaveSort()
        {
            m_grid.EndEdit();
            // Builds new arrays from the grid: the shown name is mapped back to its code (an
            // unknown name becomes "empty"), and the caption and column index are copied. This
            // relies on MoveRow having kept row i matched to OperParams[i].
            OperParams = OperParams.Select((param, i) => new[] { m_directions[Math.Max(0, Array.IndexOf(m_directionNames, Convert.ToString(m_grid.Rows[i].Cells[1].Value)))], param[1], param[2] }).ToList();
        }

        /// <summary>Условия поиска и нажатая кнопка пишутся в те же строки параметров</summary>
        void SaveSearch(string button)
        {
            m_grid.EndEdit();
            string[] control = OperParams[0];
            // Both search buttons return OK, so the button name stored in the control row is what
            // tells the caller whether Найти or Отметить was pressed.
            control[0] = button;
            for (int i = 0; i < m_searchFlags.Length; i++)
            {
                control[i + 1] = m_searchFlags[i].Checked ? "1" : "";
            }
            for (int i = 1; i < OperParams.Count; i++)
            {
                // Grid row i - 1 holds OperParams[i]; Convert.ToString stores an empty cell as "".
                OperParams[i][2] = Convert.ToString(m_grid.Rows[i - 1].Cells[1].Value);
                OperParams[i][3] = Convert.ToString(m_grid.Rows[i - 1].Cells[2].Value);
            }
        }
    }
}
