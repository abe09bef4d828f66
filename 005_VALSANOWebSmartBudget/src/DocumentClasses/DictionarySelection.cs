using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Выбор из справочника в окне (job C10): строки справочника, отмеченные (MarkerEnabled) или текущая;
    /// колонки link (ссылка), name (отображаемый текст), checked (отметка)
    /// </summary>
    public partial class Dictionary
    {
        /// <summary>Ссылки строк, отмеченных при открытии, через запятую</summary>
        private string m_selected;

        /// <summary>Выбор отметками (несколько строк); false - одна текущая строка</summary>
        public bool MarkerEnabled { get; set; } = true;

        /// <summary>Фильтр строк (DataTable.Select), если Filtered</summary>
        public string CustomFilter { get; set; }

        /// <summary>Ссылки выбранных строк</summary>
        public string[] SelectedLinks { get; private set; }

        /// <summary>Наименования выбранных строк через запятую</summary>
        public string DisplayString { get; private set; }

        /// <summary>
        /// Справочник, из выбранной строки которого берутся значения полей fields (Values)
        /// </summary>
        public static Dictionary PrepareDictionary(string code, string[] fields)
        {
            Dictionary dictionary = new Dictionary(code);
            dictionary.CallParams.DictionaryFields = string.Join(",", fields);
            return dictionary;
        }

        /// <summary>Загрузка справочника (с сервера или из кэша); false - ошибка, показанная пользователю</summary>
        public bool GetDictionaryWithProgress()
        {
            ObjectManager.PrepareManager(this).LoadWithProgress();
            return !CommonUtils.ShowErrMsg(LoadResult, "Ошибка получения справочника. ") && m_data != null;
        }

        /// <summary>Окно выбора; true - выбрана хотя бы одна строка</summary>
        public bool Show()
        {
            DataRow[] rows = m_data.Select(Filtered ? CustomFilter : "");
            string[] columns = m_data.Columns.Cast<DataColumn>().Select(c => c.ColumnName)
                .Where(c => !new[] { "checked", "link" }.Contains(c, StringComparer.OrdinalIgnoreCase) && rows.Any(r => !(r[c] is DBNull))).ToArray();
            string[] checkedLinks = (m_selected ?? "").Split(',');
            using (var form = new Form { Text = "Справочник", StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(500, 320), MinimizeBox = false, ShowInTaskbar = false })
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
                grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "checked", HeaderText = "", Visible = MarkerEnabled, FillWeight = 20 });
                foreach (string column in columns)
                {
                    grid.Columns.Add(column, column);
                    grid.Columns[column].ReadOnly = true;
                }
                foreach (DataRow row in rows)
                {
                    grid.Rows.Add(new object[] { checkedLinks.Contains(Link(row)) }.Concat(columns.Select(c => row[c])).ToArray());
                }
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, AutoSize = true };
                var ok = new Button { Text = "Выбрать", DialogResult = DialogResult.OK, AutoSize = true };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                grid.EndEdit();
                DataRow[] selected = rows.Where((r, i) => MarkerEnabled && true.Equals(grid.Rows[i].Cells[0].Value)).ToArray();
                if (selected.Length == 0 && grid.CurrentRow != null)
                {
                    selected = new[] { rows[grid.CurrentRow.Index] };
                }
                if (selected.Length == 0)
                {
                    return false;
                }
                SelectedLinks = selected.Select(Link).ToArray();
                DisplayString = string.Join(", ", selected.Select(r => Convert.ToString(m_data.Columns.Contains("name") ? r["name"] : r[columns[0]])));
                Values = (CallParams.DictionaryFields ?? "").Split(',').Where(f => f.Length > 0).Select(f => Convert.ToString(selected[0][f.Trim()])).ToArray();
                ClientLogger.Debug(String.Format("Из справочника {0} выбрано: {1}", m_code, DisplayString));
                return true;
            }
        }

        private string Link(DataRow row)
        {
            return m_data.Columns.Contains("link") ? Convert.ToString(row["link"]) : "";
        }
    }
}
