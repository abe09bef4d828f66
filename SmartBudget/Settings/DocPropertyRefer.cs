using VALSANO.Web.SmartBudget.KSBase;
using KSCommon.Services;
using Infragistics.Win.UltraWinGrid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using KSCommon;
using Infragistics.Win;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// A REFER setting is a selection of keyed entries from a reference list, shown in a check-box
    /// grid and saved as a difference against the stored selection.
    /// </summary>
    public class DocPropertyRefer : DocPropertyBase
    {
        /// <summary>
        /// Минимальное число параметров дл вызова методов для получения данных через Web-сервис
        /// </summary>
        const int m_baseLength = 5;
        /// <summary>
        /// Код настройки
        /// </summary>
        private readonly string m_settingCode = "";
        /// <summary>
        /// Объект работы с пользователями при настройке документов
        /// </summary>
        private readonly DocumentSettingsUsers m_users;
        /// <summary>
        /// Параметры для выполнения функций на Web-сервисе
        /// </summary>
        private readonly string[] m_parametres;
        private UltraGrid m_referGrid;
        private DataTable m_referTable;
        private string[][][] m_gridData;
        /// <summary>
        /// Число видимых (видимых не только в грид, но и видимых hidden в случае refer
        /// колонок. Опеределяются при инициализации
        /// </summary>
        private int m_visibleColCount;
        /// <summary>
        /// Индекс колонки с чеками
        /// </summary>
        private int m_chColIndex = -1;
        /// <summary>
        /// Индекс колонки со скрытыми данными
        /// </summary>
        private int m_hideColIndex = -1;
        private int m_checkedElemIndex = -1;
        private string[] m_selectFormat;
        /// <summary>
        /// Массив с ключами выделенных элементов
        /// </summary>
        private string[] m_checkedList;
        /// <summary>
        /// Справочник, связанные  с атрибутом
        /// </summary>
        private string m_dictName = "";
        private List<string[]> m_sortParams;
        private List<string[]> m_totalParams;
        private List<string[]> m_searchParams;
        /// <summary>
        /// Every type except SINGLE_REFER (compared ignoring case) allows several checked entries.
        /// </summary>
        public bool AllowMutliSelect
        {
            get { return !("SINGLE_REFER".Equals(PropertyDescription[2], StringComparison.InvariantCultureIgnoreCase)); }
        }
        public DocPropertyRefer(String settCode, DocumentSettingsUsers usersObj, string[] propDescr)
            : base(propDescr)
        {
            m_settingCode = settCode;
            // The base constructor has already assigned this array. Assigning it again only
            // recalculates the same display value.
            PropertyDescription = propDescr;
            m_users = usersObj;
            // The service receives, in this order: setting code, property code, type, descriptor
            // item 6 and the current user id. The descriptor needs at least seven items.
            m_parametres = new string[] { m_settingCode, PropertyDescription[1], PropertyDescription[2], PropertyDescription[6], m_users.CurrentUid };
        }
        #region DocPropertyBase
        protected override void CalcPropertyValue()
        {
            // Item 5 is both the text shown and the text saved; GetCheckedForSave overwrites it
            // before each save.
            m_propValue = PropertyDescription[5];
        }

        public override void ShowEditForm()
        {
            // The flag is reset first, so after the dialog closes DataChanged reports only what
            // happened in this session.
            m_dataHasChanged = false;
            /// тестируем настройку
            if (!String.IsNullOrEmpty(m_parametres[3].Trim()))
            {
                FormDocumentSettingsRefer referForm = new FormDocumentSettingsRefer(this);
                referForm.ShowDialog();
            }
            else
            {
                MessageBox.Show("Данная настройка для данного документа не предусмотрена.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
        #region Методы RefersProperty
        /// <summary>
        /// Метод построения грида для сохраниения данных
        /// </summary>
        /// <returns>true/false</returns>
        private bool BuildGrid()
        {
            // The four slots are filled by the helpers: visible column count, check column index,
            // hidden key column index, and index of the checked row.
            int[] res = new int[] { 0, 0, 0, 0 };
            bool ok = DocumentSettingsCommon.BuildTableColumns(m_referGrid, m_referTable, m_gridData[0], res);
            if (!ok) return false;
            m_visibleColCount = res[0];
            m_chColIndex = res[1];
            m_hideColIndex = res[2];
            // The same array is passed again so that the body build can fill slot 3. If the
            // columns fail to build, the body is not built at all.
            ok = DocumentSettingsCommon.BuildTableBody(m_referTable, m_gridData[1], res);
            m_checkedElemIndex = res[3];
            return ok;
        }
        /// <summary>
        /// Метод отображения данных
        /// </summary>
        /// <returns>true/false</returns>
        public bool RenderData(UltraGrid grid, DataTable table)
        {
            ClientLogger.Debug("Отображаем грид данных типа REFER");
            m_referGrid = grid;
            m_referTable = table;
            if (!BuildGrid()) return false;
            // Sort and total lists start from the same visible column order but are separate
            // lists, so editing one does not affect the other.
            m_sortParams = DefaultFieldOrder();
            m_totalParams = DefaultFieldOrder();
            return true;
        }
        /// <summary>
        /// Метод для снимания выделения с предыдущего отмеченного (радио-баттоном) элемента
        /// </summary>
        public void UncheckPrev(int clickIndex)
        {
            // The checked row is kept by its place in the table (ListIndex), which sorting the grid
            // does not change. With no row checked before, the clicked row is only recorded.
            int clickListIndex = m_referGrid.Rows[clickIndex].ListIndex;
            if (m_checkedElemIndex < 0)
            {
                m_checkedElemIndex = clickListIndex;
                return;
            }
            m_referGrid.Rows[clickIndex].Cells[m_chColIndex].Value = "True";
            // Clicking the already checked row keeps it checked, because the comparison gives
            // true.
            m_referGrid.Rows.GetRowWithListIndex(m_checkedElemIndex).Cells[m_chColIndex].Value = (clickListIndex == m_checkedElemIndex);
            m_checkedElemIndex = clickListIndex;
        }
        #region Сабж для формирования строки Value для записи (сохранения) результата
        /// <summary>
        /// Отображает столбцы с вспомогательной информацией о выбранных записях
        /// для десктоп-реализации - это колонка с текстом Value для отображения
        /// для ASP-реализации - это колонка с Hidden-данными для отображения
        /// </summary>
        /// <returns>Массив ключей выделенных элементов</returns>
        private string[] GetCheckedForSave()
        {
            var selRows = new List<UltraGridRow>();
            foreach (UltraGridRow row in m_referGrid.Rows)
                /// для десктоп-версии RefersProperty третий параметр описания настройки - количество выбираемых элементов
                /// в случае множественного выбора в это поле TextParam записывается количество выбранных элементов
                /// в случае одиночного выбора - в это поле записывается строка-значение выбранного элемента, чтобы потом
                /// только ее отобразить в окошке настроек
                if ("true".Equals(row.Cells[m_chColIndex].Text, StringComparison.InvariantCultureIgnoreCase))
                    selRows.Add(row);

            // Each select format is wrapped in one extra character at each end, and Substring(1,
            // Length - 2) strips them. A 5-character entry yields its middle 3 characters.
            if (selRows.Count == 0) PropertyDescription[5] = m_selectFormat[0].Substring(1, m_selectFormat[0].Length - 2);
            // The tests are not exclusive; a later match overwrites item 5. With one row that is
            // checked, the all-selected text from the last test wins. With an empty grid, the
            // all-selected text also wins over the none-selected text.
            if (selRows.Count == 1) PropertyDescription[5] = DocumentSettingsCommon.GetByMsgSelOne(selRows[0], m_selectFormat[1]);
            // The count is appended to the stripped text, so 3 of 10 rows gives that text followed
            // by "3".
            if (selRows.Count > 1 && selRows.Count < m_referGrid.Rows.Count) PropertyDescription[5] = m_selectFormat[2].Substring(1, m_selectFormat[2].Length - 2) + selRows.Count;
            if (selRows.Count == m_referGrid.Rows.Count) PropertyDescription[5] = m_selectFormat[3].Substring(1, m_selectFormat[3].Length - 2);

            var res = new string[selRows.Count];
            // The saved keys come from the hidden column, not from the visible text.
            for (int i = 0; i < selRows.Count; i++) res[i] = selRows[i].Cells[m_hideColIndex].Value.ToString();
            return res;

        }
        #endregion
        #region Сабж для обработки диалога сортировки
        /// <summary>
        /// Отображение столбцов в том порядке, в каком они отображаются в грид
        /// </summary>
        private List<string[]> DefaultFieldOrder()
        {
            var result = new List<string[]>();
            ColumnsCollection cols = m_referGrid.DisplayLayout.Bands[0].Columns;
            int displayIndex = 0;
            for (int i = 0; i < cols.Count; i++)
                /// really not hidden columns - VISIBLE
                if (!cols[i].Hidden)
                {
                    // Each entry is {direction, caption, index}. "empty" means not sorted, and the
                    // index counts only non-hidden columns, starting at 0.
                    result.Add(new string[] { "empty", cols[i].Header.Caption, displayIndex.ToString() });
                    displayIndex++;
                }
            return result;
        }
        /// <summary>
        /// Метод отображения диалога сортировки
        /// </summary>
        /// <returns>true/false</returns>
        public bool ShowSortForm()
        {
            ClientLogger.Debug("Отображаем форму сортировки");
            FormDocumentSettingsReferUtils sortForm = new FormDocumentSettingsReferUtils(ReferFormMode.Sort, m_sortParams, null);
            if (sortForm.ShowDialog() == DialogResult.OK)
            {
                m_sortParams = sortForm.OperParams;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Сортировка грида по параметрам, полученным из диалога сортировки
        /// </summary>
        public void SortGrid()
        {
            if (m_sortParams == null)
                throw new ArgumentNullException("m_sortParams", "Не проинициализированы параметры сортировки");

            // Earlier sort keys are cleared first, so only the columns in the current list drive
            // the order.
            m_referGrid.DisplayLayout.Bands[0].SortedColumns.Clear();
            foreach (var param in m_sortParams)
            {
                // A non-numeric index throws FormatException. The index is used directly on the
                // Columns collection.
                var index = int.Parse(param[2]);
                if ("empty".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
                    m_referGrid.DisplayLayout.Bands[0].Columns[index].SortIndicator = SortIndicator.None;
                if ("up".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    m_referGrid.DisplayLayout.Bands[0].Columns[index].SortIndicator = SortIndicator.Ascending;
                    // The second argument is the descending flag: false here, true for "down".
                    m_referGrid.DisplayLayout.Bands[0].SortedColumns.Add(m_referGrid.DisplayLayout.Bands[0].Columns[index], false);
                }
                if ("down".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    m_referGrid.DisplayLayout.Bands[0].Columns[index].SortIndicator = SortIndicator.Descending;
                    m_referGrid.DisplayLayout.Bands[0].SortedColumns.Add(m_referGrid.DisplayLayout.Bands[0].Columns[index], true);
                }
            }
            // This forces the grid to apply the new sort now instead of on its next repaint.
            m_referGrid.Rows.EnsureSortedAndFiltered();
        }
        #endregion
        #region Сабж для обработки диалога подсчета итогов
        /// <summary>
        /// Метод отображения диалога подсчета итогов
        /// </summary>
        public void ShowTotalForm()
        {
            ClientLogger.Debug("Отображаем форму подсчета итогов");
            List<string[]> ls = new List<string[]>();
            int cols = m_referGrid.DisplayLayout.Bands[0].Columns.Count;
            foreach (UltraGridRow row in m_referGrid.Rows)
            {
                // Each row array holds only non-hidden cells, in column order. Check-box values
                // are lower-cased, so "True" becomes "true".
                string[] t = new string[m_visibleColCount];
                int j = 0;
                for (int i = 0; i < cols; i++)
                {
                    UltraGridColumn column = m_referGrid.DisplayLayout.Bands[0].Columns[i];
                    if (!column.Hidden)
                    {
                        if (column.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox)
                            t[j] = row.Cells[i].Value.ToString().ToLower();
                        else
                            t[j] = row.Cells[i].Value.ToString();
                        j++;
                    }
                }
                ls.Add(t);
            }
            var totalForm = new FormDocumentSettingsReferUtils(ReferFormMode.Total, m_totalParams, ls);
            if (totalForm.ShowDialog() == DialogResult.OK) m_totalParams = totalForm.OperParams;
        }
        #endregion
        #region Сабж для обработки диалога поиска
        /// <summary>
        /// Метод отображения диалога поиска. Обрабатывает результат диалога.
        /// При вызове метода если this.m_searchParams == null, параметры п
        /// </br>ридагаются по умолчанию
        /// </summary>
        /// <returns>true/false</returns>
        public bool ShowSearchForm()
        {
            ClientLogger.Debug("Отображаем форму поиска");
            if (m_searchParams == null)
            {
                /// m_searchParams[<>][0] - код нажатой клавиши ("searchButton"/"selectButton"/"""),

                /// первая строка с заведомо заполненными свойствами - это для того чтобы понять, какая клавиша была нажата
                m_searchParams = new List<string[]>();
                // Row 0 is a control row whose slot 0 receives the key of the button pressed in
                // the dialog. Every later row is {caption, column key, operator, value}, one per
                // visible column.
                string[] firstRow = new string[] { "", "", "", "", "1" };
                m_searchParams.Add(firstRow);
                foreach (UltraGridColumn column in m_referGrid.DisplayLayout.Bands[0].Columns)
                    if (!column.Hidden)
                        m_searchParams.Add(new string[] { column.Header.Caption, column.Key, "", "" });
            }
            else
                m_searchParams[0][0] = "";
            var searchForm = new FormDocumentSettingsReferUtils(ReferFormMode.Search, m_searchParams, null);
            searchForm.ShowDialog();
            var key = m_searchParams[0][0];
            if (!("searchButton".Equals(key, StringComparison.InvariantCultureIgnoreCase)) &&
                !("selectButton".Equals(key, StringComparison.InvariantCultureIgnoreCase)))
                return false;
            // The search goes ahead only when at least one column has an operator set.
            for (var i = 1; i < m_searchParams.Count; i++)
                if (!Misc.IsStringEmpty(m_searchParams[i][2])) return true;
            MessageBox.Show("Не заданы условия поиска.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }
        /// <summary>
        /// Поиск данных для диалога поиска
        /// </summary>
        /// <returns>True - есть такие строки</returns>
        public bool SearchData()
        {
            var sb = new System.Text.StringBuilder("");
            var param = m_searchParams[0];
            for (int i = 1; i < m_searchParams.Count; i++)
            {
                var row = m_searchParams[i];
                if (!String.IsNullOrEmpty(row[2]))
                {
                    // This builds a DataTable filter. For example, key NAME with value O'K gives
                    // "NAME LIKE 'O''K%' AND ", with the quote doubled. A non-empty param[3] drops
                    // the trailing %.
                    sb.AppendFormat("{0} ", row[1]);
                    if ("<>".Equals(row[2], StringComparison.InvariantCultureIgnoreCase)) sb.Append(" NOT ");
                    sb.AppendFormat("LIKE '{0}", row[3] == null ? null : row[3].Replace("'", "''"));
                    if (String.IsNullOrEmpty(param[3])) sb.Append("%");
                    sb.Append("' AND ");
                }
            }
            var restr = sb.ToString();
            // The last five characters, the trailing " AND ", are cut off.
            var rows = m_referTable.Select(restr.Substring(0, restr.Length - 5));
            if (rows == null || rows.Length == 0) return false;

            var set = new SortedList();
            // Matches are ordered by their grid row index (the grid may be sorted): the table index
            // of a match is its row's ListIndex.
            foreach (var row in rows) set.Add(m_referGrid.Rows.GetRowWithListIndex(m_referTable.Rows.IndexOf(row)).Index, row);

            bool nextIsFound = false;
            bool found = false;
            int indLast = m_referGrid.ActiveRow.Index;
            int indNextForSearch = -1;
            int indPrevForSearch = -1;
            // This finds the last match before the active row and the first match after it, as
            // positions in the set. The active row itself is never counted.
            for (int i = 0; i < set.Count; i++)
            {
                var ind = (int)set.GetKey(i);
                if (ind < indLast)
                    indPrevForSearch = i;
                else if (!nextIsFound && ind > indLast)
                {
                    indNextForSearch = i;
                    nextIsFound = true;
                }
            }
            if ("searchButton".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
            {
                int index;
                // An empty param[2] jumps to the first match. Otherwise an empty param[1] searches
                // forward and a filled one searches backward.
                if (String.IsNullOrEmpty(param[2]))
                {
                    index = (int)set.GetKey(0);
                    found = true;
                }
                else
                {
                    index = String.IsNullOrEmpty(param[1]) ? indNextForSearch : indPrevForSearch;
                    if (index >= 0) index = (int)set.GetKey(index);
                }
                if (index >= 0)
                {
                    m_referGrid.ActiveRow = m_referGrid.Rows[index];
                    found = true;
                }
                return found;
            }
            if ("selectButton".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
            {
                int from, to;
                // Forward marks from the next match to the end of the set. Backward marks from
                // position 0 up to and including the previous match. Rows are only checked
                // here, never unchecked.
                if (String.IsNullOrEmpty(param[1]))
                {
                    from = nextIsFound ? indNextForSearch : set.Count;
                    to = set.Count;
                }
                else
                {
                    from = 0;
                    to = indPrevForSearch + 1;
                }
                found = from < to;
                // Once the flag is set, it is not cleared by a later search that marks nothing.
                m_dataHasChanged = m_dataHasChanged || found;
                for (int i = from; i < to; i++)
                {
                    int ind = (int)set.GetKey(i);
                    m_referGrid.Rows[ind].Cells[m_chColIndex].Value = "True";
                }
                return found;
            }
            return found;
        }
        #endregion
        /// <summary>
        /// Получение новых меток чеков (для выбраных элементов) для типа свойства REFER
        /// на основе данных до диалога выбора и результата диалога выбора
        /// </summary>
        /// <param name="newChecks">Новые выбранные элементы</param>
        /// <param name="remChecks">Элементы, для которых надо удалить строки с отметкой чека</param>
        /// <param name="addChecks">Элементы, для которых надо добавить строки с отметкой чека</param>
        private void GetSaveChecks(string[] newChecks, out string[] remChecks, out string[] addChecks)
        {
            // The removed and added keys are the two set differences against the stored selection.
            // The comparison is by value and takes time proportional to the product of the two
            // lengths.
            var remList = new List<string>();
            foreach (var elem in m_checkedList)
                if (Array.IndexOf(newChecks, elem) < 0) remList.Add(elem);

            var addList = new List<string>();
            foreach (var elem in newChecks)
                if (Array.IndexOf(m_checkedList, elem) < 0) addList.Add(elem);

            addChecks = addList.ToArray();
            remChecks = remList.ToArray();
        }
        /// <summary>
        /// Сохранениие через Web-сервис
        /// </summary>
        public ServerResult SaveToWebService()
        {
            ClientLogger.Debug("Сохраняем данные типа REFER через Web сервис");
            // This has to run before the save, because it also rewrites item 5, which is sent with
            // the keys.
            string[] selelm = GetCheckedForSave();
            /// проверяем число выбранных для SINGLE_REFER ошибочных элементов 
            if (!AllowMutliSelect && selelm.Length != 1)
            {
                ClientLogger.Error(String.Format("Ошибочное число выбранных элементов ({0}) для SINGLE_REFER",
                    selelm.Length));
                return ServiceWrapper.GetResultObject(null, false, "Выберите один элемент для сохранения",
                    "Нет ни одного выбранного элемента");
            }
            try
            {
                string[] rem, add;
                GetSaveChecks(selelm, out rem, out add);
                var getResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!getResult.S) return getResult;
                ServerQueryResult saveResult = getResult.Service.SaveRefers(SmartClientSettings.ConnectionString, m_parametres, m_dictName, add,
                    rem, this.PropertyDescription[5]);
                if (saveResult.S)
                {
                    // The stored selection moves forward only on success, so the next save
                    // computes its difference against what the server holds.
                    m_checkedList = selelm;
                    m_dataHasChanged = true;
                }
                else
                {
                    // After a failed save, the stored selection stays, so the next save sends the
                    // same difference again.
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сохранении Refer. {0}", saveResult.L));
                }
                return saveResult;
            }
            catch (Exception t)
            {
                ClientLogger.Error("Ошибка сохранения данных на сервере через Web-сервис. ", t);
                return ServiceWrapper.GetResultObject(null, t);
            }
        }
        /// <summary>
        /// Метод загрузки данных через Web-сервис (RefersService)
        /// </summary>
        /// <returns>serverresult</returns>
        public override ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug("Загружаем данные типа REFER через Web-сервис");
            try
            {
                LoadResult = service.GetReferData(SmartClientSettings.ConnectionString, m_parametres);
                ServerQueryResult loadResult = (ServerQueryResult)LoadResult;
                if (loadResult.S)
                {
                    // The decoded layout is: [0] column description, [1] rows, [2][0][0]
                    // dictionary name, [2][1] keys already checked, [3][0] select formats (four
                    // are used).
                    m_gridData = Misc.UnPackData<string[][][]>(loadResult.D as byte[]);
                    // The raw bytes in the result are replaced by the decoded array.
                    loadResult.D = m_gridData;
                    m_dictName = m_gridData[2][0][0];
                    m_checkedList = m_gridData[2][1];
                    m_selectFormat = m_gridData[3][0];
                }
                else
                {
                    m_gridData = null;
                    ClientLogger.Error(String.Format("Ошибка на сервисе при загрузке данных. {0}", loadResult.L));
                }
                return loadResult;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных через Web сервис. ", ex);
                m_gridData = null;
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        #endregion
        #region IDocumentProperty интерфейс
        /// <summary>
        /// Метод сброса пользовательских настроек
        /// </summary>
        /// <returns>ServerResult</returns>
        public override ServerResult ResetUserProperty()
        {
            // REFER settings have no reset; callers get NotSupportedException instead of a result.
            throw new NotSupportedException("Сброс пользовательских настроек для данного типа не поддерживается.");
        }
        /// <summary>
        /// Метод сброся всех настроек для данного документа
        /// </summary>
        /// <returns>ServerResult</returns>
        public override ServerResult ResetAll()
        {
            throw new NotSupportedException("Сброс всех настроек для данного типа не поддерживается.");
        }
        #endregion
    }
}
