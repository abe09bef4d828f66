/*
 * Keeps a client-side table of the documents of one schema. The table is filled from a DataTable
 * that comes either packed from the web service or restored from the object cache, then gains
 * marker columns and rows for documents that exist only on local disk. Both load paths copy the
 * source table into a separate working table and run the same initialisation. Every cell write
 * goes through SetValue, which commits the row and raises Changed for subscribers. Row checks,
 * link lookup, refresh, local and server deletion, copying into another schema and cache saving
 * all work on that working table, so a load must finish first: GetDocumentsCount throws while the
 * table is still null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Класс для создания и работы со списками документов
    /// </summary>
    public class DocumentList : IDocumentList
    {
        /// <summary>
        /// Алиас для таблицы с данными
        /// </summary>
        public const string TABLE_ALIAS = "doclist_data";
        /// <summary>
        /// Алиас для колонки с отметкой
        /// </summary>
        public const string CHECKED_COLUMN = "checked";
        /// <summary>
        /// Алиас для колонки с типом документа
        /// </summary>
        public const string ANALITIC_COLUMN = "canalitic";
        /// <summary>
        /// Алиас для колонки с уровнями аналитики
        /// </summary>
        public const string LEVELS_COLUMN = "levels";
        /// <summary>
        /// Алиас локальных документов, не сохраненных на сервере
        /// </summary>
        public const string LOCAL_DOC_COLUMN = "local_doc_column";

        /// <summary>
        /// Таблица данных с сервера
        /// </summary>
        private DataTable m_servDocListTable = null;
        /// <summary>
        /// Таблица данных списка, доступных извне
        /// </summary>
        private DataTable m_docListData = null;
        /// <summary>
        /// Вид списка документов
        /// </summary>
        private readonly DocumentListView m_view = null;

        /// <summary>
        /// Схема списка документов
        /// </summary>
        private readonly IDocumentSchema m_schema = null;

        /// <summary>
        /// Возможные типы сериализации для кэширования
        /// </summary>
        private readonly Type[] m_possibleTypes = new[] { typeof(DataTable) };
        /// <summary>
        /// Код сервисного класса
        /// </summary>
        private readonly string m_objCode = "";
        /// <summary>
        /// Отсортированный список линков локальных документов
        /// </summary>
        private SortedList<string, string> m_localDocumentsLinks = new SortedList<string, string>();
        /// <summary>
        /// Флаг кэшируемости объекта
        /// </summary>
        private bool m_isCacheable = true;

        #region Свойства

        /// <summary>
        /// Ссылка на файл сериализации
        /// </summary>
        public string Link
        {
            // Returns the first element of Links. The single-link constructor always builds a
            // one-element array, and the array constructor throws on null or empty input, so index
            // 0 exists after construction.
            get
            {
                return Links[0];
            }
        }

        /// <summary>
        /// Флаг, показывающий нужно ли принудительно перезагружать данные с сервера
        /// </summary>
        public bool IsDownloadForced
        {
            get
            {
                // Always false, so the list never asks for a forced download by itself;
                // RefreshAsync sets forcing on the manager for each call instead.
                return false;
            }
        }

        /// <summary>
        /// Возвращает или задает кэшируемость списка документов
        /// </summary>
        public bool IsCacheable
        {
            get
            {
                // Starts true and is switched off by GetPrimaryDocumentsList after a successful
                // primary-list load.
                return m_isCacheable;
            }
            set
            {
                m_isCacheable = value;
            }
        }

        /// <summary>
        /// Результат обработки связанного с объектом запроса
        /// </summary>
        public ServerResult LoadResult { get; set; }

        /// <summary>
        /// Ссылки на файлы последних загрузок. (0) - для сериализации объекта
        /// </summary>
        public string[] Links { get; private set; }

        /// <summary>
        /// Показывает, что сохраненные данные сформированы в результате запроса к сервису
        /// </summary>
        public bool IsFromService { get; private set; }

        /// <summary>
        /// Схема списка документов
        /// </summary>
        public IDocumentSchema Schema
        {
            get
            {
                return m_schema;
            }
        }

        #endregion

        #region Публичные события
        /// <summary>
        /// SetValue returns the value of this event through OnDocChanged. With several handlers,
        /// only the last handler's return value counts, as with any multicast delegate.
        /// </summary>
        public event ColumnHandler Changed;
        /// <summary>
        /// Raised by RefreshAsync with a null sender before the asynchronous load starts.
        /// </summary>
        public event EventHandler BeforeRefresh;
        /// <summary>
        /// Raised with a null sender from RefreshComplete when the manager's Loaded event fires.
        /// </summary>
        public event EventHandler AfterRefresh;
        /// <summary>
        /// Raised by AddLocalDocument right after an empty row is appended and before its values
        /// are written, with the row coordinates as first argument and an empty string as value.
        /// </summary>
        public event ColumnHandler AfterAddRow;
        #endregion

        #region Конструкторы

        /// <summary>
        /// .ctor
        /// </summary>
        public DocumentList(IDocumentSchema schema, string link)
        {
            // The single link becomes the only element of Links, so Link and Links[0] return the
            // same value.
            Links = new[] { link };
            // The object code drives the cache id in GetSaveId and the file-name pattern used to
            // find local documents.
            m_objCode = schema.ObjectCode;
            m_schema = schema;
            // The view must exist before the controller, because AssignDocList receives both this
            // list and the view; Init runs only after that assignment.
            m_view = new DocumentListView(this);
            var controller = new DocumentListController();
            controller.AssignDocList(this, m_view);
            controller.Init();
        }

        /// <summary>
        /// .ctor
        /// </summary>
        public DocumentList(IDocumentSchema schema, string[] links)
        {
            Links = new string[0];
            // Rejecting null or empty arrays guarantees that Link can read index 0.
            if (links == null || links.Length == 0)
            {
                throw new ArgumentException(@"links == null || links.Length == 0", "links");
            }

            // Apart from the validation above, this constructor sets up the same object code,
            // schema, view and controller as the single-link constructor.
            Links = links;
            m_objCode = schema.ObjectCode;
            m_schema = schema;
            m_view = new DocumentListView(this);

            var controller = new DocumentListController();
            controller.AssignDocList(this, m_view);
            controller.Init();
        }

        #endregion

        /// <summary>
        /// Writes every row through SetCheck, so Changed fires once per row.
        /// </summary>
        public void SetAllChecks(bool state)
        {
            int docCount = GetDocumentsCount();
            for (int i = 0; i < docCount; i++)
            {
                SetCheck(i, state);
            }
        }

        /// <summary>
        /// GetCheck treats only the text "1" as checked, so empty or null cells read as unchecked
        /// and become "1" here.
        /// </summary>
        public void InverseSelection()
        {
            int docCount = GetDocumentsCount();
            for (int i = 0; i < docCount; i++)
            {
                SetCheck(i, !GetCheck(i));
            }
        }

        /// <summary>
        /// Checks rows 0 through the active row inclusive; with no active row nothing changes.
        /// Example: active row 3 checks rows 0, 1, 2 and 3.
        /// </summary>
        public void CheckFromStartTillCurrent()
        {
            IDataCoordinates activeCoord = GetActiveCoord();
            if (activeCoord == null || activeCoord.IsEmpty())
            {
                return;
            }
            int rowNum = activeCoord.GetRowNum();
            for (int i = 0; i <= rowNum; i++)
            {
                SetCheck(i, true);
            }
        }

        /// <summary>
        /// Checks from the active row through the last row inclusive. Example: 10 rows with active
        /// row 7 checks rows 7, 8 and 9.
        /// </summary>
        public void CheckFromCurrenttTillEnd()
        {
            IDataCoordinates activeCoord = GetActiveCoord();
            if (activeCoord == null || activeCoord.IsEmpty())
            {
                return;
            }
            int rowNum = activeCoord.GetRowNum();
            int docCount = GetDocumentsCount();
            for (int i = rowNum; i < docCount; i++)
            {
                SetCheck(i, true);
            }
        }

        /// <summary>
        /// Fills the gap between the nearest checked rows around the active row. Example: 10 rows,
        /// rows 2 and 7 checked, active row 5: the downward scan finds 2, the upward scan finds 7,
        /// and rows 2 to 6 get checked.
        /// </summary>
        public void CheckBeetweenSelected()
        {
            var activeCoord = GetActiveCoord();
            if (activeCoord == null || activeCoord.IsEmpty())
            {
                return;
            }
            var rowNum = activeCoord.GetRowNum();
            var downNum = 0;
            int i;
            // Scans from the active row down to row 1 for the first checked row. Row 0 is not
            // inspected, and downNum keeps its default of 0 when nothing checked is found.
            for (i = rowNum; i > 0; i--)
            {
                if (GetCheck(i))
                {
                    downNum = i;
                    break;
                }
            }

            var docCount = GetDocumentsCount();
            // If no checked row is found at or after the active row, upNum stays at the row count,
            // so the fill runs to the end. With no checks at all, every row gets checked.
            var upNum = docCount;
            for (i = rowNum; i < docCount; i++)
            {
                if (GetCheck(i))
                {
                    upNum = i;
                    break;
                }
            }

            // upNum itself is excluded. If the active row is already checked, both scans stop on
            // it, downNum equals upNum, and nothing changes.
            for (i = downNum; i < upNum; i++)
            {
                SetCheck(i, true);
            }
        }

        /// <summary>
        /// Добавляет локальный несохраненный документ в список
        /// </summary>
        /// <param name="doc">добавляемый документ</param>
        public void AddLocalDocument(IDocument doc)
        {
            if (doc == null)
            {
                // A null document is rejected before its link is read.
                throw new ArgumentNullException("doc", @"Невозможно добавить документ == null в список документов");
            }
            // Looks for an existing row whose close-code cell matches the document link, ignoring
            // case; -1 means the document is not in the list.
            int rowNum = GetLinkRow(doc.Link);
            // A document that is missing from the list, is cached by ObjectManager, and has a link
            // not starting with "-" is ignored. Every other document is either updated in place or
            // appended.
            if (rowNum < 0 && ObjectManager.IsCached(doc) && !doc.Link.StartsWith("-"))
            {
                return;
            }
            // For a new document the row number is still -1 here; it is replaced after AddRow.
            var coord = new MultiRowCoord(TABLE_ALIAS, "", rowNum);
            if (rowNum < 0)
            {
                // AddRow appends at the end, so the new row index is count minus one. AfterAddRow
                // handlers see a row with no values yet.
                AddRow();
                coord.RowNum = GetDocumentsCount() - 1;
                OnAddRow(coord);
            }

            //Заполняем значения колонок из схемы.
            Dictionary<string, object> values = GetDocumentListValues(doc);
            // Only values whose key is a column of the list table are written, so SetValue does
            // not log missing-column errors for schema fields the table lacks.
            foreach (var pair in values)
            {
                coord.Field = pair.Key;
                if (HasColumn(coord.Field))
                {
                    SetValue(coord, pair.Value);
                }
            }

            // Marks the row as local with "1". UpdateListData later resets this to 0 once the
            // document is saved.
            coord.Field = LOCAL_DOC_COLUMN;
            SetValue(coord, "1");
            // Local documents always start unchecked, even when they replace an existing row.
            SetCheck(coord.RowNum, false);

            // The close-code cell receives the document link. That is the column GetLinkRow
            // searches, so a second call with the same link updates this row rather than adding
            // another.
            coord.Field = Schema.CloseCode;
            SetValue(coord, doc.Link);

            // SortedList.Add throws on a duplicate key, so the link is added only once.
            if (!m_localDocumentsLinks.ContainsKey(doc.Link))
            {
                m_localDocumentsLinks.Add(doc.Link, "");
            }
        }

        #region IСacheable Members
        /// <summary>
        /// Возвращает сериализуемые данные загружаемого объекта. Вызывается в клиенте
        /// </summary>
        public Type[] GetSerializeTypes()
        {
            // The only listed type is DataTable, which matches the cast in LoadCached.
            return m_possibleTypes;
        }

        /// <summary>
        /// Возвращает id под которым сериализованные данные будут храниться в кэше
        /// </summary>
        public virtual string GetSaveId()
        {
            // Appends "_list" to the object code, so an object code ABC is cached under ABC_list.
            // The method is virtual so derived lists can use a different id.
            return String.Format("{0}_list", m_objCode);
        }

        /// <summary>
        /// Восстановление данных из кэша. Производит формирование внутренних данных объекта.
        /// </summary>
        public object LoadCached(object data)
        {
            if (data == null)
            {
                // Null cache data is rejected before any field changes.
                throw new ArgumentNullException("data", @"Не инициализированы данные.");
            }
            // Data restored from the cache is never marked as coming from the service.
            IsFromService = false;

            // The data must be a DataTable, or the cast throws. The original table is kept as the
            // server table and a copy becomes the working table, so marker columns and local rows
            // added later never reach the kept table.
            m_servDocListTable = (DataTable)data;
            m_docListData = m_servDocListTable.Copy();

            // InitDocumentlist always returns true here, so the restored table is returned.
            if (InitDocumentlist())
            {
                return m_servDocListTable;
            }
            return null;
        }

        /// <summary>
        /// Загрузка данных через веб-сервис.
        /// </summary>
        /// <param name="service">Прокси сервиса</param>
        public ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug(String.Format("Пытаемся загрузить список документов [{0},{1}]  через сервис.", m_objCode, Link));
            try
            {
                // Reset before the call, so a failure or exception leaves the flag false.
                IsFromService = false;
                ServerResult result;

                // Primary-document schemas are loaded by the links in Links; all other schemas are
                // loaded by object code alone.
                if (m_schema is PrimaryDocumentSchema)
                {
                    result = GetPrimaryDocumentsList(service);
                }
                else
                {
                    result = service.GetDocumentsList(SmartClientSettings.ConnectionString, m_schema.ObjectCode);
                }

                // When the service reports failure, the result is returned unchanged and both
                // tables keep their previous contents.
                if (!result.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении списка документов. {0}", result.L));
                    return result;
                }

                // On success D holds packed bytes, which are unpacked into the server table and
                // then copied into the working table.
                var queryResult = (ServerQueryResult)result;
                m_servDocListTable = Misc.UnPackData<DataTable>(queryResult.D as byte[]);
                m_docListData = m_servDocListTable.Copy();
                // D is replaced with the unpacked table, so callers receive the DataTable rather
                // than the packed bytes.
                queryResult.D = m_servDocListTable;
                queryResult.S = InitDocumentlist();
                // Set to true only after the table has been unpacked and initialised.
                IsFromService = true;
                return queryResult;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при получении списка документов через сервис. ", ex);
                // The exception is logged and then rethrown, so callers still see it.
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Вызывается из функции инициализации списка, в кторой происходит декомпрессия полученных с сервиса данных
        /// </summary>
        private bool InitDocumentlist()
        {
            // Columns must be added before local documents are merged, because AddLocalDocument
            // writes the check and local-flag columns, and SetValue refuses unknown columns.
            InitColumns();
            // The working table always carries TABLE_ALIAS as its name, whatever name the source
            // table had.
            m_docListData.TableName = TABLE_ALIAS;

            GetLocalSavedDocuments();

            return true;
        }

        /// <summary>
        /// Добавляет колонки, у которых нет признака видимости при отображении
        /// </summary>
        private void InitColumns()
        {
            // Each marker column is added only if missing, because a table saved by
            // SaveDocumentListToCache already contains them and adding a duplicate name would
            // throw. Columns added without a type hold strings.
            if (!m_docListData.Columns.Contains(CHECKED_COLUMN))
            {
                m_docListData.Columns.Add(CHECKED_COLUMN);
            }
            if (!m_docListData.Columns.Contains(ANALITIC_COLUMN))
            {
                m_docListData.Columns.Add(ANALITIC_COLUMN);
            }
            if (!m_docListData.Columns.Contains(LOCAL_DOC_COLUMN))
            {
                m_docListData.Columns.Add(LOCAL_DOC_COLUMN);
            }
        }

        /// <summary>
        /// Возвращает координаты активного документа в списке
        /// </summary>
        private IDataCoordinates GetActiveCoord()
        {
            // The active row is whatever the view reports.
            return m_view.GetActiveCoord();
        }

        /// <summary>
        /// Получает и добавляет локальные несохраненные документы
        /// </summary>
        private void GetLocalSavedDocuments()
        {
            // Without the local folder nothing is merged and the existing set of local links stays
            // as it was.
            if (!Directory.Exists(Mapper.LocalDocsPath))
            {
                return;
            }
            ClientLogger.Debug(String.Format("Получаем локальные документы [{0}]", m_objCode));
            // Only files whose names begin with the object code followed by '#' belong to this
            // list.
            var filesNames = Directory.GetFiles(Mapper.LocalDocsPath, String.Format("{0}#*", m_objCode));
            // The set of local links is rebuilt, so it holds only documents found during this
            // pass.
            m_localDocumentsLinks = new SortedList<string, string>();

            bool forceDate = false;
            DateManager dm;
            if (SmartClientSettings.ForceDates)
            {
                // Date data is loaded while ForceDates is still on; the flag is then switched off
                // for the loop and restored after it.
                dm = DateManager.GetDateManager();
                dm.GetData();
                forceDate = true; // вернуть после загрузки документов. Нужно, чтобы было неактуально, чтобы не вызывало сервис загрузки календарей!!
                SmartClientSettings.ForceDates = false;
            }
            foreach (string fn in filesNames)
            {
                // The document link is the text after the first '#' up to the first '.'. Example:
                // a file named ABC#-15.dat yields the link -15.
                string fileName = fn.Substring(fn.IndexOf('#') + 1);
                fileName = fileName.Split('.')[0];
                try
                {
                    ClientLogger.Debug(String.Format("Загружаем документ [{0}]", fileName));
                    var doc = new Document(m_schema, fileName, this);
                    // Files that the cache cannot load are skipped without being added to the
                    // list.
                    if (ObjectManager.LoadCached(doc) == null)
                    {
                        continue;
                    }
                    // Each document is initialised and filled before it is merged. Errors for one
                    // file are logged and the loop continues with the next.
                    doc.Init();
                    doc.FillDocument();
                    AddLocalDocument(doc);
                    ClientLogger.Debug(String.Format("Загрузили и добавили документ [{0}] в список", fileName));
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(String.Format("Ошибка загрузки документа [{0}] в список. ", fileName), ex);
                }
            }
            // Restores ForceDates only if this method switched it off.
            if (forceDate)
            {
                SmartClientSettings.ForceDates = true;
            }
            ClientLogger.Debug("Получили локальные документы.");
        }

        /// <summary>
        /// Заполнение значение для колонок списка из документа
        /// </summary>
        /// <param name="document">документ по которому заполняются значения колонок списка</param>
        /// <returns>словарь со значениями</returns>
        private static Dictionary<string, object> GetDocumentListValues(IDocBase document)
        {
            // Maps list column names (FieldData) to values read from the document.
            var retvalue = new Dictionary<string, object>();
            // Columns without an alias are read from the table that the schema resolves for "1".
            string changedAlias = document.Schema.ResolveAlias("1");
            foreach (ColumnDescription cd in document.Schema.DocListColumns)
            {
                string alias = cd.Alias;
                if (Misc.IsStringEmpty(alias))
                {
                    alias = changedAlias;
                }
                string column = cd.FieldData;
                // Columns with no FieldData have no place in the list and are skipped.
                if (Misc.IsStringEmpty(column))
                {
                    continue;
                }
                // The value is looked up first by FieldData and then by ControlSourceEdit in the
                // same table. Either way it is stored under FieldData, and columns found under
                // neither name are skipped.
                var coord = new DataCoordinates(alias, cd.FieldData);
                if (!document.HasColumn(coord))
                {
                    coord.Field = cd.ControlSourceEdit;
                    if (!document.HasColumn(coord))
                    {
                        continue;
                    }
                }
                // When two schema columns share a FieldData, the first one found supplies the
                // value.
                if (!retvalue.ContainsKey(cd.FieldData))
                {
                    retvalue.Add(cd.FieldData, document.GetValue(coord));
                }
            }
            return retvalue;
        }

        /// <summary>
        /// Проверяет наличие колонки
        /// </summary>
        /// <param name="field">Идентификатор поля</param>
        /// <returns>Наличие колонки</returns>
        private bool HasColumn(string field)
        {
            return m_docListData.Columns.IndexOf(field) >= 0;
        }

        /// <summary>
        /// Добавление строки в конец
        /// </summary>
        private void AddRow()
        {
            // The new row starts with all cells DBNull. AcceptChanges commits it at once, so the
            // row is never left in the Added state.
            DataRow row = m_docListData.NewRow();
            m_docListData.Rows.Add(row);
            m_docListData.AcceptChanges();
        }

        /// <summary>
        /// Возвращает номер строки в списке по закрывающей ссылке
        /// </summary>
        /// <param name="link">Линк</param>
        /// <returns>Номер строки</returns>
        private int GetLinkRow(string link)
        {
            // A linear scan that returns the first matching row. Empty close-code cells never
            // match, and comparison ignores case under the invariant culture.
            int retvalue = -1;
            int docCount = GetDocumentsCount();
            for (int i = 0; i < docCount; i++)
            {
                string linkValue = GetText(Schema.CloseCode, i);
                if (!Misc.IsStringEmpty(linkValue) && link.Equals(linkValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    retvalue = i;
                    break;
                }
            }
            return retvalue;
        }

        /// <summary>
        /// Чтение значение флага выделения документа по номеру строки
        /// </summary>
        /// <param name="rowNum">Номер строки в закэшированных данных со списком</param>
        /// <returns>Состояние признака выделения</returns>
        private bool GetCheck(int rowNum)
        {
            // Rows past the end throw. A negative row number reads as unchecked, because GetValue
            // returns null for it and GetText then gives "".
            if (rowNum >= GetDocumentsCount())
            {
                throw new ArgumentException(@"Указан неверный номер ряда");
            }
            // Only the exact text "1" counts as checked.
            return GetText(CHECKED_COLUMN, rowNum).Equals("1");
        }

        /// <summary>
        /// Установка значения флага выделения документа по номеру строки
        /// </summary>
        /// <param name="rowNum">Номер строки в закэшированных данных со списком</param>
        /// <param name="state">Устанавливаемое состояние</param>
        public void SetCheck(int rowNum, bool state)
        {
            // Rows past the end are ignored silently, unlike GetCheck, which throws.
            if (rowNum >= GetDocumentsCount())
            {
                return;
            }
            var coord = new MultiRowCoord(TABLE_ALIAS, CHECKED_COLUMN, rowNum);
            // Stores the check as the text "1" or "0", the form GetCheck compares against.
            SetValue(coord, (state ? 1 : 0).ToString());
        }

        /// <summary>
        /// Установка значения ячейке списка
        /// </summary>
        /// <param name="coord">Координаты ячейки</param>
        /// <param name="value">Записываемая информация</param>
        public bool SetValue(IDataCoordinates coord, object value)
        {
            int index = coord.GetRowNum();
            // A row past the end or an unknown column is logged and reported as false, and nothing
            // is written.
            if (index >= GetDocumentsCount())
            {
                ClientLogger.Error(String.Format("Номер ряда {0} больше числа документов {1}.", index, GetDocumentsCount()));
                return false;
            }
            if (!HasColumn(coord.Field))
            {
                ClientLogger.Error(String.Format("Колонка {0} не найдена в списке.", coord.Field));
                return false;
            }

            // A null value is stored as DBNull, and AcceptChanges commits each write at once.
            m_docListData.Rows[index][coord.Field] = value ?? DBNull.Value;
            m_docListData.AcceptChanges();

            // The result of the write is whatever the Changed handlers return, or true when there
            // are none.
            return OnDocChanged(coord, value);
        }

        /// <summary>
        /// Вызывается перед обновлением списка
        /// </summary>
        private void OnBeforeRefresh()
        {
            if (BeforeRefresh != null)
            {
                BeforeRefresh(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Вызывается для обновления списка
        /// </summary>
        private void OnRefresh()
        {
            if (AfterRefresh != null)
            {
                AfterRefresh(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Вызывает событие добавления строки
        /// </summary>
        /// <param name="coord">Координаты добавляемого документа</param>
        private void OnAddRow(IDataCoordinates coord)
        {
            if (AfterAddRow != null)
            {
                // The coordinates are passed as the sender argument and an empty string as the
                // value.
                AfterAddRow(coord, "");
            }
        }

        /// <summary>
        /// Вызывает событие изменения списка документов
        /// </summary>
        /// <param name="coord">Координаты изменяемого параметра</param>
        /// <param name="value">Новое значение</param>
        private bool OnDocChanged(IDataCoordinates coord, object value)
        {
            // With no subscribers the change counts as accepted.
            return Changed == null || Changed(coord, value);
        }

        /// <summary>
        /// Возвращает значение атрибута документа
        /// </summary>
        /// <param name="field">Имя поля для получения</param>
        /// <param name="docNum">Номер документа</param>
        /// <returns>Значение атрибута документа</returns>
        public object GetValue(string field, int docNum)
        {
            if (m_docListData == null)
            {
                // Reading before any load throws rather than returning null.
                throw new NullReferenceException(@"Не инициализирован список документов");
            }
            // Out-of-range rows give null. An unknown field name is not checked here, so the
            // DataRow indexer throws for it.
            if (docNum < 0 || docNum >= GetDocumentsCount())
            {
                return null;
            }
            object value = m_docListData.Rows[docNum][field];
            return value != DBNull.Value ? value : null;
        }

        /// <summary>
        /// Возвращает значение атрибута документа в виде строки
        /// </summary>
        /// <param name="field">Имя поля для получения</param>
        /// <param name="docNum">Номер документа</param>
        /// <returns>Значение атрибута документа в виде строки</returns>
        public string GetText(string field, int docNum)
        {
            var value = GetValue(field, docNum);

            // Values judged empty by Misc.IsStringEmpty, including null, come back as an empty
            // string; other values are converted with ToString.
            return Misc.IsStringEmpty(value) ? "" : value.ToString();
        }

        /// <summary>
        /// Возвращает копию данных списка как таблицу
        /// </summary>
        /// <returns>Копия данных списка</returns>
        public DataTable GetDataTableCopy()
        {
            // A copy, so the caller's edits never reach the working table.
            return m_docListData.Copy();
        }

        /// <summary>
        /// Возвращает количество документов в списке
        /// </summary>
        /// <returns>Количество документов в списке</returns>
        public int GetDocumentsCount()
        {
            if (m_docListData == null)
            {
                throw new NullReferenceException(@"Не инициализирован список документов");
            }
            return m_docListData.Rows.Count;
        }

        /// <summary>
        /// Отображает список документов
        /// </summary>
        /// <param name="container">Контейнер для отображения списка документов</param>
        public void Draw(Control container)
        {
            // The view is initialised again on every Draw before it renders into the container.
            m_view.Init();
            m_view.Draw(container);
        }

        /// <summary>
        /// Возвращает линк текущего документа
        /// </summary>
        /// <param name="rowIndex">Индекс строки</param>
        /// <returns>линк текущего документа или пустая строка</returns>
        public string GetRowLink(int rowIndex)
        {
            // Out-of-range rows give an empty string, so callers can skip a null check.
            if (rowIndex < 0 || rowIndex >= GetDocumentsCount())
            {
                return "";
            }
            return GetText(Schema.CloseCode, rowIndex);
        }

        private ServerResult GetPrimaryDocumentsList(KSSmartService service)
        {
            // Sends every link in Links together with the IsTrade flag of the schema's parent
            // code. The cast relies on GetFromWebService calling this only for primary schemas.
            ServerQueryResult result = service.GetPrimaryDocumentsList(SmartClientSettings.ConnectionString, Links, (((PrimaryDocumentSchema)Schema).ParentCode).IsTrade());
            if (result.S)
            {
                // A successful primary-list load marks the list as not cacheable.
                IsCacheable = false;
            }
            else
            {
                ClientLogger.Error(String.Format("Ошибка получения списка первичных документов на сервисе: {0}", result.L));
            }
            return result;
        }

        /// <summary>
        /// Возвращает все линки прогруженных в сибисе документов данного типа
        /// </summary>
        /// <returns>строка с линками через запяту - параметр процедурам движка</returns>
        public string GetAllLinks()
        {
            var sb = new StringBuilder("");
            int count = GetDocumentsCount();
            // An empty list returns null, not an empty string.
            if (count < 1)
            {
                return null;
            }
            int i;
            // Rows with an empty close code add empty entries, and TrimEnd removes every trailing
            // comma. Example: links 12, empty, 15 give "12,,15", while 12, empty, empty give "12".
            for (i = 0; i < count; i++)
                sb.AppendFormat("{0},", GetRowLink(i));
            return sb.ToString().TrimEnd(',');
        }

        public bool HasLinkClass(string link)
        {
            if (Misc.IsStringEmpty(link))
            {
                return false;
            }
            // Searches the table as received from the server or cache, so local-only rows are not
            // considered. Single quotes are doubled so the link stays one literal in the filter
            // expression.
            var rows = m_servDocListTable.Select(String.Format("LINK_CLASS = '{0}'", link.Replace("'", "''")));
            return rows.Length != 0;
        }

        #region Копирование документов

        public Document CopyDocument(string link, LinkCopyMode linkCopyMode)
        {
            // The document must already be in the list. Null is returned both when its link is
            // absent and when MakeCopy fails.
            int linkRow = GetLinkRow(link);
            if (linkRow < 0)
            {
                ClientLogger.Error("Невозможно создать копию документа отсутствующего в списке документов");
                return null;
            }
            var doc = new Document(Schema, link, this);
            return doc.MakeCopy(linkCopyMode) ? doc : null;
        }
        #endregion

        #region Обновление списка документов
        public void RefreshAsync(bool forceServer)
        {
            // When no manager is available, the method returns without raising any refresh event.
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager == null)
            {
                return;
            }
            manager.ForceDownload = forceServer;
            // BeforeRefresh fires and the Loaded handler is attached before loading starts, so a load
            // that completes at once still ends with the refresh.
            manager.Loaded += RefreshComplete;
            OnBeforeRefresh();
            manager.LoadAsync();
        }

        /// <summary>
        /// Ignores both arguments and only raises AfterRefresh.
        /// </summary>
        private void RefreshComplete(ILoadResult managedObject, object data)
        {
            OnRefresh();
        }

        /// <summary>
        /// Удаление локальных документов
        /// </summary>
        /// <param name="links">удаляемые документы</param>
        /// <param name="deleteFromServer">линки документов, которые нужно удалять с сервера</param>
        /// <param name="hasDeleted">флаг - был ли хотя бы 1 удален из кэша</param>
        public void DeleteLocalDocuments(string[] links, out string[] deleteFromServer, out bool hasDeleted)
        {
            if (links == null)
            {
                // A null array is rejected before anything is deleted.
                throw new ArgumentNullException("links", @"Не проинициализирован список линков удаляемых документов");
            }
            ClientLogger.Debug("Удаляем локальные документы");

            var deleteLinks = new List<string>();

            // Документы, имеющие отрицательный линк, нужно удалить с сервера - иначе останутся документы в докзакл, закрытие за текущий день не будет (если показано)
            var negativeLinks = links.FilterNegativeLinks();
            if (negativeLinks != null)
            {
                deleteLinks.InsertRange(0, negativeLinks);
            }

            int deleted = 0;
            foreach (string link in links)
            {
                var document = new Document(Schema, link, this);
                // Only cached documents are removed. Each successful removal is counted and the
                // link leaves the set of local links.
                if (document.IsCached)
                {
                    try
                    {
                        document = new Document(Schema, link, this);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка при создании документа для последующего удаления. ", ex);
                        continue;
                    }
                    if (ObjectManager.DeleteFromCache(document))
                    {
                        deleted++;
                        if (m_localDocumentsLinks.ContainsKey(link))
                        {
                            m_localDocumentsLinks.Remove(link);
                        }
                    }
                    else
                    {
                        // When the cache removal fails, the link is also dropped from the server
                        // list. List.Remove does nothing for links that were never in it.
                        deleteLinks.Remove(link);
                    }

                }
                else
                {
                    // An uncached link starting with "-" is only logged; if FilterNegativeLinks
                    // selected it, it stays in the server list.
                    if (link.StartsWith("-"))
                    {
                        ClientLogger.Error(String.Format("Документ имеющий отрицательный линк {0} не закэширован", link));
                    }
                }
            }
            // True when at least one cache removal succeeded.
            hasDeleted = deleted > 0;

            deleteFromServer = deleteLinks.ToArray();
        }

        /// <summary>
        /// Удаляет с сервера документы в линками из параметра
        /// </summary>
        /// <param name="links"></param>
        /// <returns></returns>
        public ServerResult DeleteDocumentsFromServer(string[] links)
        {
            if (links == null)
            {
                throw new ArgumentNullException("links", @"Не проинициализирован список линков удаляемых документов");
            }
            ClientLogger.Debug(String.Format("Удаляем документы {0} для {1} с сервера", String.Join(",", links), Schema.ObjectCode));
            try
            {
                ServerGetResult serviceResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // A failure to obtain the service is returned as is, without calling either delete
                // method.
                if (!serviceResult.S)
                {
                    return serviceResult;
                }

                ServerResult retvalue;
                // Primary schemas get the links as one comma-joined string; other schemas get the
                // array plus the schema's removal SQL.
                if (Schema is PrimaryDocumentSchema)
                {
                    retvalue = serviceResult.Service.RemovePrimaryDocuments(SmartClientSettings.ConnectionString, Schema.ObjectLink, String.Join(",", links));
                }
                else
                {
                    retvalue = serviceResult.Service.DeleteDocuments(SmartClientSettings.ConnectionString, Schema.ObjectLink, links, Schema.RemoveObjectMethodSQL);
                }
                serviceResult = null;
                var queryResult = retvalue as ServerQueryResult;
                // When the result carries data, the packed bytes are unpacked into a string before
                // the result is returned.
                if (queryResult != null && queryResult.D != null)
                {
                    queryResult.D = Misc.UnPackData<string>(queryResult.D as byte[]);
                }
                if (retvalue.S)
                {
                    ClientLogger.Debug("Сервисная функция удаления документов выполнена успешно");
                }
                else
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при удалении документов. {0}", retvalue.L));
                }
                return retvalue;

            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при удалении документов с сервера. ", ex);
                // Unlike GetFromWebService, exceptions here become a failed result instead of
                // being rethrown.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion Обновление списка документов

        #region Работа с первичными документами

        /// <summary>
        /// fileData[0] is the server file name and fileData[1] is the local target path. An empty
        /// name returns a failure without contacting the service.
        /// </summary>
        public static ServerResult LoadPrimaryDocument(string[] fileData)
        {
            if (Misc.IsStringEmpty(fileData[0]))
            {
                return ServiceWrapper.GetResultObject(null, false, "Не задано имя файла первичного документа", "Не задано имя файла первичного документа");
            }

            ServerGetResult serviceResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (!serviceResult.S)
            {
                return serviceResult;
            }

            ServerQueryResult result = serviceResult.Service.GetPrimaryDocument(SmartClientSettings.ConnectionString, fileData[0]);
            serviceResult = null;
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения первичного документа на сервисе: {0}", result.L));
                return result;
            }
            try
            {
                // The target path is made unique first, the bytes from D are written to it, and D
                // is then replaced with the written path.
                string fileName = fileData[1].GetUniqueFileName();
                using (var fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                    var b = (byte[])result.D;
                    fs.Write(b, 0, b.Length);
                }
                result.D = fileName;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка при записи файла {0}. ", fileData[0]), ex);
                // A write error becomes a failed result; the service data is not returned.
                result = ServiceWrapper.GetResultObject(null, ex);
            }
            return result;
        }

        /// <summary>
        /// Копировать документы Б.О. в первичные документы пришедших плат.порученией
        /// </summary>
        public void CopyBoToPp(string[] links)
        {
            // схема доументов
            var schema = new DocumentSchema("DOCUMENTS_T0401002");
            // The target schema and the account dictionary must both load before any link is
            // processed; either failure logs and returns.
            ObjectManager m = ObjectManager.PrepareManager(schema);
            if (m == null)
            {
                ClientLogger.Error("Не удалось получить менеджер объектов для схемы ПП.");
                return;
            }
            if (m.Load() == null)
            {
                ClientLogger.Error("Не удалось загрузить схему ПП для создания копии БО в ПП.");
                return;
            }

            // Словарь счетов для Б.О
            var dic = Dictionary.PrepareDictionary("DICTIONARY_ACCOUNT_CORR_OFK", "");
            m = ObjectManager.PrepareManager(dic);
            if (m == null)
            {
                ClientLogger.Error("Не удалось получить справочник счетов.");
                return;
            }
            // The dictionary is always downloaded, never taken from the cache.
            m.ForceDownload = true; // чтобы всегда актуальность была
            if (m.Load() == null)
            {
                ClientLogger.Error("Не удалось загрузить справочник счетов для создания копии БО в ПП.");
                return;
            }

            Document docBo;
            foreach (string link in links)
            {
                docBo = new Document(Schema, link, this);
                // A source document that is cached or on the server is loaded and filled before
                // copying. Otherwise the copy proceeds with whatever data the object holds without
                // loading.
                if (docBo.IsCached || docBo.IsServerDocument)
                {
                    // загружаем документы
                    bool hasCache = docBo.IsCached;
                    m = ObjectManager.PrepareManager(docBo);
                    if (m == null)
                    {
                        ClientLogger.Error("Не удалось получить менеджер объектов.");
                        // A failed manager or load stops the whole loop, not just this link.
                        break; // дальше ничего не получится
                    }
                    if (m.Load() == null)
                    {
                        ClientLogger.Error(String.Format("Не удалось загрузить БО для создания копии в ПП. [{0}, {1}]", Schema.ObjectCode, link));
                        break; // дальше ничего не получится
                    }
                    docBo.FillDocument();

                    // A document that was not cached before the load is deleted from the cache
                    // after FillDocument.
                    if (!hasCache)
                    {
                        ObjectManager.DeleteFromCache(docBo);
                    }
                }

                // Each source document gets a new target document with link "0" and no owning
                // list.
                var doc = new Document(schema, "0", null);
                doc.Init();
                string[][] callAliasesBo;
                string[][] callAliasesPp;

                // Данные аналитики из БО в аналитику ПП
                callAliasesBo = docBo.GetCallAliases(String.Format("{0}, LINK", "1.CACCOUNT1, 1.ACCOUNT1, 1.CORR1_N, 1.CORR1, 1.BACCOUNT, 1.BCORR, 1.CACCOUNT2, 1.ACCOUNT2, 1.CCORR2, 1.CORR2_N, 1.CORR2, 2.NUM_BO, 2.dep, 2.div, 2.tgt, 2.exp, 2.item, 2.add_bk, 2.lcl, 2.cdep, 2.cdiv, 2.ctgt, 2.cexp, 2.citem, 2.cadd_bk, 2.clcl"));
                callAliasesPp = doc.GetCallAliases(String.Format("{0}, LINK_BO", "1.CACCOUNT1, 1.ACCOUNT1, 1.CORR1_N, 1.CORR1, 1.BACCOUNT, 1.BCORR, 1.CACCOUNT2, 1.ACCOUNT2, 1.CCORR2, 1.CORR2_N, 1.CORR2, 2.NUM_BO, 2.dep, 2.div, 2.tgt, 2.exp, 2.item, 2.add_bk, 2.lcl, 2.cdep, 2.cdiv, 2.ctgt, 2.cexp, 2.citem, 2.cadd_bk, 2.clcl"));
                for (int i = 0; i < callAliasesBo.Length; i++)
                {
                    for (int j = 0; j < docBo.GetRowCount(callAliasesBo[i][0]); j++)
                    {
                        var fromCoord = new MultiRowCoord(callAliasesBo[i][0], callAliasesBo[i][1], j);
                        var toCoord = new MultiRowCoord(callAliasesPp[i][0], callAliasesPp[i][1], j);
                        // Target rows are added as needed. Example: 3 source rows against 1 target
                        // row adds rows 1 and 2 before the values are set.
                        if (j >= doc.GetRowCount(callAliasesPp[i][0]))
                        {
                            doc.AddRow(toCoord);
                        }

                        doc.SetValue(toCoord, docBo.GetValue(fromCoord));
                    }
                }

                // Д.С. ПП: Коды банка и счета ЦПП из реквизитов корсчета
                callAliasesBo = docBo.GetCallAliases(@"1.CACCOUNT1, 1.CORR1");
                // Both values must be non-empty for the dictionary lookup. They are inserted into
                // the condition text as they stand.
                string account = docBo.GetText(new DataCoordinates(callAliasesBo[0][0], callAliasesBo[0][1]));
                string corAccount = docBo.GetText(new DataCoordinates(callAliasesBo[1][0], callAliasesBo[1][1]));
                if (!Misc.IsStringEmpty(account) && !Misc.IsStringEmpty(corAccount))
                {
                    // Filtering is switched off before the condition is replaced and on again
                    // after it.
                    dic.Filtered = false;
                    dic.CallParams.ConditionClient = new ParamRecord("", String.Format("CACCOUNT = {0} and CORR = {1}", account, corAccount), "");
                    dic.Filtered = true;
                    dic.CallParams.DictionaryFields = "caccext,cbank,bank_name,ks,ccorr,cppu,CSUMKIND";
                    // DictionaryFields and ColumnsFields match by position, so dic.Values[i] goes
                    // to the i-th target field.
                    dic.CallParams.ColumnsFields = "1.XCACCOUNT1, 1.BIC1, 1.BANK_N1, 1.KS1, 1.CCORR1, 1.CPP1,1.CSUMKIND1";
                    if (dic.Prepare())
                    {
                        callAliasesPp = doc.GetCallAliases(dic.CallParams.ColumnsFields);
                        for (int i = 0; i < callAliasesPp.Length; i++)
                        {
                            var coord = new DataCoordinates(callAliasesPp[i][0], callAliasesPp[i][1]);
                            doc.SetValue(coord, dic.Values[i]);
                        }
                    }
                }

                // Д.С. ПП: Коды банка и счета ЦПП из реквизитов корсчета
                callAliasesBo = docBo.GetCallAliases("1.CACCOUNT2,1.CORR2");
                // Same lookup as above for the second account pair, writing into the fields ending
                // in 2.
                account = docBo.GetText(new DataCoordinates(callAliasesBo[0][0], callAliasesBo[0][1]));
                corAccount = docBo.GetText(new DataCoordinates(callAliasesBo[1][0], callAliasesBo[1][1]));
                if (!Misc.IsStringEmpty(account) && !Misc.IsStringEmpty(corAccount))
                {
                    dic.Filtered = false;
                    dic.CallParams.ConditionClient = new ParamRecord("", String.Format("CACCOUNT = {0} and CORR = {1}", account, corAccount), "");
                    dic.Filtered = true;
                    dic.CallParams.DictionaryFields = "caccext,cbank,bank_name,ks,ccorr,cppu,CSUMKIND";
                    dic.CallParams.ColumnsFields = "1.XCACCOUNT2, 1.BIC2, 1.BANK_N2, 1.KS2, 1.CCORR2, 1.CPP2,1.CSUMKIND2";
                    if (dic.Prepare())
                    {
                        callAliasesPp = doc.GetCallAliases(dic.CallParams.ColumnsFields);
                        for (int i = 0; i < callAliasesPp.Length; i++)
                        {
                            var coord = new DataCoordinates(callAliasesPp[i][0], callAliasesPp[i][1]);
                            doc.SetValue(coord, dic.Values[i]);
                        }
                    }
                }
                // Required-field checking is turned off before the new document is saved locally.
                doc.CheckRequiredFields = false;
                doc.SaveToLocal();
            }
        }



        #endregion

        /// <summary>
        /// Запускает и выполняет процедуру перемещения образа первичного документа в -DS
        ///<param name="argument">"к"-копировать, "м"-перемещать</param>
        ///<param name="link">линк активного документа</param>
        /// </summary>
        public ServerResult MoveDS(string argument, string link)
        {
            long linkValue;
            // The link must parse as a long; otherwise a failure result is returned without
            // running the query.
            if (!long.TryParse(link, out linkValue))
            {
                return ServiceWrapper.GetResultObject(null, false, "Неверный линк документа", "Неверный линк документа");
            }
            // A null argument becomes an empty string, and single quotes are doubled. The link is
            // inserted as the parsed number, so "00123" is sent as 123.
            string mode = (argument ?? "").Replace("'", "''");
            return CommonUtils.GetDataSet(String.Format("dbo.SET_GET_PRIMARY_IMAGE @cMode = '{0}', @nLink = {1}", mode, linkValue));
        }

        /// <summary>
        /// Обновляет строку списка в соответствии с результатом обработки документа
        /// </summary>
        /// <param name="link">линк обрабатываемого документа</param>
        /// <param name="result">результат обработки</param>
        /// <param name="signRes">результат подпись документа</param>
        public bool UpdateListData(string link, SaveDocumentResult result, SignDocumentResult signRes)
        {
            try
            {
                DataTable data = null;
                // Data from the sign result wins; the save result's table is used only when the
                // sign result carries none.
                if (signRes != null && signRes.D != null)
                {
                    data = signRes.D as DataTable;
                }
                if (data == null && result != null && result.D != null)
                {
                    data = result.D as DataTable;
                }
                // Without a table that has at least one row there is nothing to copy, and false is
                // returned.
                if (data == null || data.Rows.Count == 0)
                {
                    return false;
                }
                // The document must already have a row in the list; this method never adds one.
                int linkRow = GetLinkRow(link);
                if (linkRow < 0)
                {
                    ClientLogger.Error(String.Format("Ошибка обновления строки списка документов. Ряд с линком {0} не найден.", link));
                    return false;
                }

                var coord = new MultiRowCoord(TABLE_ALIAS, "", linkRow);
                // Values come from the first row only; result columns missing from the list are
                // skipped.
                foreach (DataColumn column in data.Columns)
                {
                    coord.Field = column.ColumnName;
                    if (HasColumn(coord.Field))
                    {
                        SetValue(coord, data.Rows[0][column]);
                    }
                }
                coord.Field = LOCAL_DOC_COLUMN;
                // Clears the local marker; the string column stores the value as "0".
                SetValue(coord, 0);
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка обновления строки списка документов сохраненными данными. ", ex);
                return false;
            }
        }

        public bool SaveDocumentListToCache()
        {
            // A missing manager is reported as false before anything is written.
            ObjectManager m = ObjectManager.PrepareManager(this);
            if (m == null)
            {
                ClientLogger.Error("Не удалось сохранить обновленный список документов в кэш. manager == null");
                return false;
            }
            try
            {
                // Saves the working table, including marker columns and local rows, not the server
                // table. A later LoadCached relies on the guards in InitColumns to accept a table
                // that already has those columns.
                ObjectManager.SaveAsObjectCache(this, m_docListData);
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения модифицированного списка в кэш. ", ex);
                return false;
            }
        }
    }
}
