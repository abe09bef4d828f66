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

        private Dictionary(string code)
        {
            m_code = code;
            CallParams = new CallParams();
            IsCacheable = true;
        }

        public static Dictionary PrepareDictionary(string code, string selected)
        {
            return new Dictionary(code);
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

        /// <summary>Линк строки, выбранной в окне выбора; null - не выбрана</summary>
        public string[] SelectedLinks { get; private set; }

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

        /// <summary>Загружает справочник, показывая курсор ожидания; false - не загружен (причина - в LoadResult)</summary>
        public bool GetDictionaryWithProgress()
        {
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager != null)
            {
                manager.LoadWithProgress();
            }
            return m_data != null && LoadResult != null && LoadResult.S;
        }

        /// <summary>
        /// Окно выбора строки справочника (с отбором CallParams.ConditionClient, если Filtered): видны колонки списка
        /// справочника из его схемы. Выбранная строка дает Values и SelectedLinks; false - ничего не выбрано
        /// </summary>
        public bool Show()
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
    }
}
