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

        /// <summary>Заголовок окна выбора (пустой - название справочника)</summary>
        public string Caption { get; set; }

        /// <summary>Линки выбранной строки или элементов, отмеченных в окне выбора (Show); null - выбор отменен</summary>
        public string[] SelectedLinks { get; private set; }

        /// <summary>Выбор флажками нескольких элементов (иначе - одной строки)</summary>
        public bool MarkerEnabled { get; set; }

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
            string filter = Filtered && CallParams.ConditionClient != null ? CallParams.ConditionClient.Value : "";
            DataRow[] rows = m_data.Select(filter);
            if (rows.Length != 1)
            {
                ClientLogger.Debug(String.Format("В справочнике {0} по условию [{1}] строк: {2}.", m_code, filter, rows.Length));
                return false;
            }
            Values = (CallParams.DictionaryFields ?? "").Split(',').Select(f => Convert.ToString(rows[0][f.Trim()])).ToArray();
            return true;
        }

        /// <summary>Окно выбора: с флажками (MarkerEnabled) - нескольких элементов, без них - одной строки</summary>
        public bool Show()
        {
            return MarkerEnabled ? ShowMarked() : ShowSingle();
        }

        /// <summary>
        /// Окно выбора строки справочника (с отбором CallParams.ConditionClient, если Filtered): видны колонки списка
        /// справочника из его схемы. Выбранная строка дает Values и SelectedLinks; false - ничего не выбрано
        /// </summary>
        private bool ShowSingle()
        {
            Values = null;
            SelectedLinks = null;
            if (m_data == null)
            {
                return false;
            }
            var schema = new DocumentSchema(m_code);
            ObjectManager.PrepareManager(schema).Load();
            var view = new DataView(m_data, Filtered && CallParams.ConditionClient != null ? CallParams.ConditionClient.Value : "", "", DataViewRowState.CurrentRows);
            using (var form = new Form { Text = Misc.IsStringEmpty(Caption) ? schema.ObjectName ?? m_code : Caption, ClientSize = new Size(500, 350), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false })
            {
                var grid = new UltraGrid { Dock = DockStyle.Fill };
                var choose = new Button { Text = "Выбрать", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(grid);
                form.Controls.Add(choose);
                form.AcceptButton = choose;
                grid.DataSource = view;
                var titles = schema.DocListColumns.Cast<ColumnDescription>().ToDictionary(cd => cd.FieldData, cd => cd.Title, StringComparer.InvariantCultureIgnoreCase);
                form.Load += (sender, e) =>
                {
                    foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
                    {
                        string title;
                        column.Hidden = titles.Count > 0 && !titles.TryGetValue(column.Key, out title);
                        column.Header.Caption = titles.TryGetValue(column.Key, out title) ? title : column.Key;
                        column.CellActivation = Activation.ActivateOnly;
                    }
                };
                grid.DoubleClickRow += (sender, e) => form.DialogResult = DialogResult.OK;
                if (form.ShowDialog() != DialogResult.OK || grid.ActiveRow == null)
                {
                    return false;
                }
                DataRowView row = view[grid.ActiveRow.ListIndex];
                Values = (CallParams.DictionaryFields ?? "").Split(',').Select(f => Convert.ToString(row[f.Trim()])).ToArray();
                SelectedLinks = new[] { m_data.Columns.Contains("link") ? Convert.ToString(row["link"]) : "" };
                return true;
            }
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
    
        // issue 16: выбор элементов справочника (отборы выгрузки 28н)
        /// <summary>
        /// Загружает справочник с сервера (или из кэша), показывая курсор ожидания; false - не загружен (сообщение
        /// об ошибке уже показано)
        /// </summary>
        public bool GetDictionaryWithProgress()
        {
            ObjectManager.PrepareManager(this).LoadWithProgress();
            return !CommonUtils.ShowErrMsg(this, String.Format("Ошибка получения справочника {0}. ", m_code)) && m_data != null;
        }

        /// <summary>
        /// Окно выбора элементов справочника флажками; отмечены выбранные ранее (линки при подготовке). OK - их
        /// линки в SelectedLinks (пустой массив - не отмечено ничего)
        /// </summary>
        private bool ShowMarked()
        {
            SelectedLinks = null;
            string[] selected = (m_selected ?? "").Split(',');
            DataTable view = m_data.Copy();
            view.Columns.Add(DocumentList.CHECKED_COLUMN, typeof(bool)).SetOrdinal(0);
            foreach (DataRow row in view.Rows)
            {
                row[DocumentList.CHECKED_COLUMN] = selected.Contains(Convert.ToString(row["link"]));
            }
            var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = view, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            using (var form = new Form { Text = "Выбор из справочника", Width = 500, Height = 400, AcceptButton = ok, CancelButton = cancel, StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.AddRange(new Control[] { grid, buttons });
                form.Load += (s, e) => grid.Columns["link"].Visible = false;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedLinks = grid.Rows.Cast<DataGridViewRow>().Where(r => true.Equals(r.Cells[DocumentList.CHECKED_COLUMN].EditedFormattedValue))
                    .Select(r => Convert.ToString(r.Cells["link"].Value)).ToArray();
            }
            return true;
        }
    }
}
