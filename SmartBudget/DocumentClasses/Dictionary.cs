using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Параметры выбора из справочника
    /// </summary>
    public class CallParams
    {
        /// <summary>Условие отбора строк справочника на клиенте (Value - фильтр DataTable.Select)</summary>
        public ParamRecord ConditionClient { get; set; }

        /// <summary>Поля справочника через запятую, значения которых выбираются</summary>
        public string DictionaryFields { get; set; }

        /// <summary>Поля документа через запятую, в которые пишутся значения (в том же порядке)</summary>
        public string ColumnsFields { get; set; }
    }

    /// <summary>
    /// Справочник (GetDictionaryView), загружаемый через ObjectManager
    /// </summary>
    public class Dictionary : IGetable, ILoadResult, ICacheable
    {
        private readonly string m_code;
        private DataTable m_data;
        private string m_selected;

        private Dictionary(string code)
        {
            m_code = code;
            CallParams = new CallParams();
            IsCacheable = true;
            MarkerEnabled = true;
        }

        public static Dictionary PrepareDictionary(string code, string selected)
        {
            return new Dictionary(code) { m_selected = selected };
        }

        /// <summary>Справочник, значения которого - поля fields выбранной строки (в том же порядке)</summary>
        public static Dictionary PrepareDictionary(string code, string[] fields)
        {
            var dictionary = new Dictionary(code);
            dictionary.CallParams.DictionaryFields = String.Join(",", fields);
            return dictionary;
        }

        public CallParams CallParams { get; private set; }

        /// <summary>Заголовок окна выбора (пустой - "Справочник")</summary>
        public string Caption { get; set; }

        /// <summary>Линки выбранной строки или элементов, отмеченных в окне выбора (Show); null - выбор отменен</summary>
        public string[] SelectedLinks { get; private set; }

        /// <summary>Выбор флажками нескольких элементов (иначе - одной строки)</summary>
        public bool MarkerEnabled { get; set; }

        /// <summary>Фильтр строк (DataTable.Select), если Filtered; без него - CallParams.ConditionClient</summary>
        public string CustomFilter { get; set; }

        /// <summary>Наименования выбранных строк через запятую</summary>
        public string DisplayString { get; private set; }

        /// <summary>Отбирать строки по CallParams.ConditionClient</summary>
        public bool Filtered { get; set; }

        public bool IsCacheable { get; set; }

        /// <summary>Значения полей DictionaryFields выбранной строки</summary>
        public string[] Values { get; private set; }

        public ServerResult LoadResult { get; set; }

        /// <summary>
        /// Выбирает единственную строку, отобранную условием, и ее значения; false - строк не одна
        /// </summary>
        public bool Prepare()
        {
            if (m_data == null)
            {
                return false;
            }
            string filter = Filter;
            DataRow[] rows = m_data.Select(filter);
            if (rows.Length != 1)
            {
                ClientLogger.Debug(String.Format("В справочнике {0} по условию [{1}] строк: {2}.", m_code, filter, rows.Length));
                return false;
            }
            Values = (CallParams.DictionaryFields ?? "").Split(',').Select(f => Convert.ToString(rows[0][f.Trim()])).ToArray();
            return true;
        }

        /// <summary>Отбор строк, если Filtered: CustomFilter, иначе CallParams.ConditionClient (фильтр DataTable.Select)</summary>
        private string Filter
        {
            get
            {
                if (!Filtered)
                {
                    return "";
                }
                return CustomFilter ?? (CallParams.ConditionClient != null ? CallParams.ConditionClient.Value : "");
            }
        }

        /// <summary>
        /// Окно выбора (колонки - с заголовками схемы справочника). С флажками (MarkerEnabled) отмечены выбранные
        /// ранее (линки при подготовке); OK - линки отмеченных в SelectedLinks (пустой массив - не отмечено ничего).
        /// Без флажков выбирается текущая строка: Values, SelectedLinks, DisplayString; false - отмена
        /// </summary>
        public bool Show()
        {
            Values = null;
            SelectedLinks = null;
            DisplayString = null;
            if (m_data == null)
            {
                return false;
            }
            var schema = new DocumentSchema(m_code);
            ObjectManager manager = ObjectManager.PrepareManager(schema);
            var titles = (manager != null && manager.Load() != null ? schema.DocListColumns.Cast<ColumnDescription>() : Enumerable.Empty<ColumnDescription>()).ToDictionary(cd => cd.FieldData, cd => cd.Title, StringComparer.InvariantCultureIgnoreCase);
            DataRow[] rows = m_data.Select(Filter);
            string[] columns = m_data.Columns.Cast<DataColumn>().Select(c => c.ColumnName)
                .Where(c => !new[] { "checked", "link" }.Contains(c, StringComparer.OrdinalIgnoreCase) && (titles.Count > 0 ? titles.ContainsKey(c) : rows.Any(r => !(r[c] is DBNull)))).ToArray();
            string[] checkedLinks = (m_selected ?? "").Split(',');
            using (var form = new Form { Text = Misc.IsStringEmpty(Caption) ? "Справочник" : Caption, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(500, 320), MinimizeBox = false, ShowInTaskbar = false })
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
                grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "checked", HeaderText = "", Visible = MarkerEnabled, FillWeight = 20 });
                foreach (string column in columns)
                {
                    string title;
                    grid.Columns.Add(column, titles.TryGetValue(column, out title) ? title : column);
                    grid.Columns[column].ReadOnly = true;
                }
                foreach (DataRow row in rows)
                {
                    grid.Rows.Add(new object[] { checkedLinks.Contains(Link(row)) }.Concat(columns.Select(c => row[c])).ToArray());
                }
                grid.CellDoubleClick += (sender, e) => form.DialogResult = MarkerEnabled || e.RowIndex < 0 ? DialogResult.None : DialogResult.OK;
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
                DataRow[] selected = MarkerEnabled ? rows.Where((r, i) => true.Equals(grid.Rows[i].Cells[0].Value)).ToArray()
                    : grid.CurrentRow != null ? new[] { rows[grid.CurrentRow.Index] } : new DataRow[0];
                if (selected.Length == 0 && !MarkerEnabled)
                {
                    return false;
                }
                SelectedLinks = selected.Select(Link).ToArray();
                DisplayString = string.Join(", ", selected.Select(r => Convert.ToString(m_data.Columns.Contains("name") ? r["name"] : r[columns[0]])));
                Values = selected.Length == 0 ? null : (CallParams.DictionaryFields ?? "").Split(',').Where(f => f.Length > 0).Select(f => Convert.ToString(selected[0][f.Trim()])).ToArray();
                ClientLogger.Debug(String.Format("Из справочника {0} выбрано: {1}", m_code, DisplayString));
                return true;
            }
        }

        // пункты выпадающего списка формы документа
        /// <summary>Значения поля field всех строк справочника (загруженного); нет поля - пусто</summary>
        public object[] GetColumn(string field)
        {
            return m_data == null || !m_data.Columns.Contains(field) ? new object[0] : m_data.Rows.Cast<DataRow>().Select(r => r[field]).ToArray();
        }

        private string Link(DataRow row)
        {
            return m_data.Columns.Contains("link") ? Convert.ToString(row["link"]) : "";
        }

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult result = service.GetDictionaryView(SmartClientSettings.ConnectionString, m_code, "", "", "", "");
            if (result.S)
            {
                result.D = LoadCached(Misc.UnPackData<DataSet>((byte[])result.D).Tables[0]);
            }
            return result;
        }

        public bool IsDownloadForced
        {
            get { return false; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataTable) };
        }

        public string GetSaveId()
        {
            return String.Format("{0}_dictionary", m_code);
        }

        public object LoadCached(object data)
        {
            m_data = (DataTable)data;
            return m_data;
        }

        // справочники полей формы (MacroProcessor)
        /// <summary>Поля документа через запятую для значений (CallParams.ColumnsFields)</summary>
        public string GetColumnsFields()
        {
            return CallParams.ColumnsFields ?? "";
        }

        /// <summary>
        /// Загружает справочник с сервера (или из кэша), показывая курсор ожидания; false - не загружен (сообщение
        /// об ошибке уже показано)
        /// </summary>
        public bool GetDictionaryWithProgress()
        {
            ObjectManager.PrepareManager(this).LoadWithProgress();
            return !CommonUtils.ShowErrMsg(this, String.Format("Ошибка получения справочника {0}. ", m_code)) && m_data != null;
        }
    }
}
