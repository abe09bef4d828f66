using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ: таблицы значений по алиасам схемы (EDIT), загружаемые с сервера (GDcVls) или из локального кэша,
    /// и его представление (DocumentView), связанное с ним контроллером (DocumentController).
    /// Линк "0" - новый документ, отрицательный - локальный, не сохраненный на сервере
    /// </summary>
    public class Document : DocBase, IGetable, ILoadResult, ICacheable, IMultiRow
    {
        /// <summary>Загруженные значения (с сервера или из кэша)</summary>
        protected DataSet m_loadedValues;
        /// <summary>Значения документа</summary>
        protected DataSet m_documentValues;
        /// <summary>Представление документа</summary>
        protected DocumentView m_docViewBase;
        /// <summary>Список документов, из которого открыт документ</summary>
        protected IDocumentList m_docList;
        private readonly IDocumentSchema m_schema;
        // справочники полей формы (BudgetModeDocument)
        /// <summary>Справочники полей формы документа</summary>
        protected readonly MacroProcessor m_macroProcessor;

        public Document(IDocumentSchema schema, string link, IDocumentList docList)
            : this(schema, new DocumentController(), new DocumentView(), link, docList)
        {
        }

        public Document(IDocumentSchema schema, DocumentController controller, DocumentView view, string link, IDocumentList docList)
        {
            m_schema = schema;
            m_link = link;
            m_docList = docList;
            var documentSchema = schema as DocumentSchema;
            m_documentValues = documentSchema != null && documentSchema.DocumentValues != null ? documentSchema.DocumentValues.Copy() : new DataSet();
            CheckRequiredFields = true;
            m_docViewBase = view;
            m_macroProcessor = new MacroProcessor(this);
            controller.AssignDocument(this, view);
            controller.Init();
        }

        /// <summary>Копирование документа (CopyToDraftAsync) завершено</summary>
        public event AsyncCompletedHandler Copied;

        /// <summary>Изменено значение документа</summary>
        public event ColumnHandler Changed;

        /// <summary>Значения документа заменены (FillDocument)</summary>
        public event EventHandler AfterRefresh;

        public override IDocumentSchema Schema
        {
            get { return m_schema; }
        }

        public ServerResult LoadResult { get; set; }

        /// <summary>Представление документа</summary>
        public DocumentView View
        {
            get { return m_docViewBase; }
        }

        /// <summary>Документ есть в локальном кэше</summary>
        public bool IsCached
        {
            get { return ObjectManager.IsCached(this); }
        }

        public bool IsNewDocument
        {
            get { return Misc.IsStringEmpty(m_link) || m_link == "0"; }
        }

        public bool IsServerDocument
        {
            get { return IsServerLink(m_link); }
        }

        /// <summary>Проверять обязательные поля при сохранении</summary>
        public bool CheckRequiredFields { get; set; }

        /// <summary>
        /// Новый документ: в основной таблице - одна (пустая) строка
        /// </summary>
        public virtual void Init()
        {
            DataTable main = Table(m_schema.ResolveAlias("1"));
            if (main != null && main.Rows.Count == 0)
            {
                main.Rows.Add(main.NewRow());
                // новый первичный документ прикрепляется к документу своего списка
                var list = m_docList as DocumentList;
                if (m_schema is PrimaryDocumentSchema && list != null && main.Columns.Contains("link_up"))
                {
                    main.Rows[0]["link_up"] = list.Link;
                }
            }
        }

        /// <summary>Значения документа из загруженных</summary>
        public virtual void FillDocument()
        {
            if (m_loadedValues == null)
            {
                return;
            }
            m_documentValues = m_loadedValues.Copy();
            if (AfterRefresh != null)
            {
                AfterRefresh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Значения для формы документа: новый - пустые (Init), иначе - загруженные из кэша (локальный документ) или с
        /// сервера; false - загрузить не удалось (причина - в LoadResult)
        /// </summary>
        public virtual bool LoadValues()
        {
            if (!IsNewDocument && m_loadedValues == null && !LoadFromStore())
            {
                ClientLogger.Error(String.Format("Не удалось загрузить документ [{0}, {1}].", m_schema.ObjectCode, m_link));
                return false;
            }
            Init();
            FillDocument();
            return true;
        }

        /// <summary>
        /// Загружает значения документа: из кэша, если он там есть, иначе с сервера; документ, которого не было в
        /// кэше, в кэш не сохраняется
        /// </summary>
        private bool LoadFromStore()
        {
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager == null)
            {
                return false;
            }
            manager.SkipCacheSave = !IsCached;
            return manager.Load() != null;
        }

        /// <summary>Отображает документ в контейнере (форме документа)</summary>
        public void Draw(Control container)
        {
            m_docViewBase.Init();
            m_docViewBase.Draw(container);
        }

        private DataTable Table(string alias)
        {
            return GetTable(alias, false);
        }

        /// <summary>Таблица алиаса: значения документа или загруженные (loaded); null - нет такой</summary>
        public DataTable GetTable(string alias, bool loaded)
        {
            DataSet values = loaded ? m_loadedValues : m_documentValues;
            return values != null && alias != null && values.Tables.Contains(alias) ? values.Tables[alias] : null;
        }

        /// <summary>Алиас таблицы поля формы (пустой - основная таблица)</summary>
        public string GetAlias(ColumnDescription cd)
        {
            return Misc.IsStringEmpty(cd.Alias) ? m_schema.ResolveAlias("1") : cd.Alias;
        }

        public override bool HasColumn(IDataCoordinates coord)
        {
            DataTable table = Table(coord.Alias);
            return table != null && table.Columns.Contains(coord.Field);
        }

        public override object GetValue(IDataCoordinates coord)
        {
            DataTable table = Table(coord.Alias);
            int row = coord.GetRowNum();
            if (table == null || !table.Columns.Contains(coord.Field) || row >= table.Rows.Count)
            {
                return null;
            }
            object value = table.Rows[row][coord.Field];
            return value == DBNull.Value ? null : value;
        }

        public override string GetText(IDataCoordinates coord)
        {
            object value = GetValue(coord);
            return Misc.IsStringEmpty(value) ? "" : value.ToString();
        }

        public override bool SetValue(IDataCoordinates coord, object value)
        {
            DataTable table = Table(coord.Alias);
            int row = coord.GetRowNum();
            if (table == null || !table.Columns.Contains(coord.Field) || row >= table.Rows.Count)
            {
                ClientLogger.Error(String.Format("Нет поля {0} в документе {1}.", coord, m_link));
                return false;
            }
            try
            {
                table.Rows[row][coord.Field] = value ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка записи значения {0} в поле {1}. ", value, coord), ex);
                return false;
            }
            if (Changed != null)
            {
                Changed(coord, value);
            }
            return true;
        }

        public override int GetRowCount(string alias)
        {
            DataTable table = Table(alias);
            return table == null ? 0 : table.Rows.Count;
        }

        /// <summary>Добавляет строку в конец таблицы алиаса координат</summary>
        public bool AddRow(IDataCoordinates coord)
        {
            DataTable table = Table(coord.Alias);
            if (table == null)
            {
                return false;
            }
            table.Rows.Add(table.NewRow());
            return true;
        }

        /// <summary>Удаляет строку координат из таблицы их алиаса</summary>
        public bool DeleteRow(IDataCoordinates coord)
        {
            DataTable table = Table(coord.Alias);
            int row = coord.GetRowNum();
            if (table == null || row >= table.Rows.Count)
            {
                return false;
            }
            table.Rows.RemoveAt(row);
            return true;
        }

        /// <summary>
        /// Координаты полей "номер_таблицы.ПОЛЕ" через запятую: {алиас, поле}; поле без номера - из таблицы "1"
        /// </summary>
        public string[][] GetCallAliases(string fields)
        {
            return fields.Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).Select(f =>
            {
                int dot = f.IndexOf('.');
                return dot < 0 ? new[] { m_schema.ResolveAlias("1"), f } : new[] { m_schema.ResolveAlias(f.Substring(0, dot)), f.Substring(dot + 1) };
            }).ToArray();
        }

        /// <summary>Координаты элемента управления, активного в представлении; null - нет такого</summary>
        public IDataCoordinates GetActiveCoord()
        {
            return m_docViewBase.GetActiveCoord();
        }

        /// <summary>Сообщение представлению документа; true - оно его обработало</summary>
        public bool SendMessage(GUISubMessage message, GUISubMessageArg arg)
        {
            return m_docViewBase.OnSubMessage(message, arg);
        }

        /// <summary>
        /// Проверка значения, введенного в представлении: записывается в документ; false - не подходит полю
        /// </summary>
        public virtual bool OnValidate(IDataCoordinates coord, object value)
        {
            return SetValue(coord, value);
        }

        /// <summary>
        /// Вызов справочника поля (атрибуты dictionary, dictfields, columnsfields): значения выбранной строки - в
        /// поля документа; false - у поля нет справочника или ничего не выбрано
        /// </summary>
        public virtual bool OnCallDictionary(IDataCoordinates coord, object value)
        {
            Dictionary dictionary = m_macroProcessor.GetDictionary(coord);
            if (dictionary == null)
            {
                return false;
            }
            dictionary.Caption = GetControl(coord).Title;
            dictionary.MarkerEnabled = false;
            return dictionary.Show() && SetValues(dictionary.GetColumnsFields(), coord.GetRowNum(), dictionary.Values);
        }

        /// <summary>Поле формы с координатами coord; null - нет такого</summary>
        public ColumnDescription GetControl(IDataCoordinates coord)
        {
            return m_schema.ControlsList.Cast<ColumnDescription>().FirstOrDefault(c =>
                GetAlias(c).Equals(coord.Alias, StringComparison.InvariantCultureIgnoreCase) && c.FieldData.Equals(coord.Field, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Выбор строки справочника code (с отбором filter); значения ее полей dictFields; null - не выбрано
        /// </summary>
        private static string[] ChooseFromDictionary(string code, string dictFields, string filter, string caption)
        {
            Dictionary dictionary = Dictionary.PrepareDictionary(code, (dictFields ?? "").Split(','));
            dictionary.Caption = caption;
            dictionary.MarkerEnabled = false;
            if (!Misc.IsStringEmpty(filter))
            {
                dictionary.CallParams.ConditionClient = new ParamRecord("", filter, "");
                dictionary.Filtered = true;
            }
            return dictionary.GetDictionaryWithProgress() && dictionary.Show() ? dictionary.Values : null;
        }

        /// <summary>Значения values - в поля columnsFields ("номер_таблицы.ПОЛЕ" через запятую) строки row</summary>
        private bool SetValues(string columnsFields, int row, string[] values)
        {
            string[][] aliases = GetCallAliases(columnsFields ?? "");
            bool result = true;
            for (int i = 0; i < aliases.Length && i < values.Length; i++)
            {
                result &= SetValue(new MultiRowCoord(aliases[i][0], aliases[i][1], row), values[i]);
            }
            return result;
        }

        /// <summary>
        /// Строка из справочника в таблицу: args - {номер таблицы, справочник, его поля, поля документа
        /// ("номер_таблицы.ПОЛЕ"), отбор строк справочника, заголовок окна выбора}; строка добавляется, если выбрана
        /// </summary>
        public virtual void AddDocAlias(string[] args)
        {
            string alias = m_schema.ResolveAlias(args[0]);
            if (Table(alias) == null)
            {
                ClientLogger.Error(String.Format("Нет таблицы {0} в документе {1}.", args[0], m_schema.ObjectCode));
                return;
            }
            string[] values = ChooseFromDictionary(args[1], args[2], args[4], args[5]);
            if (values == null)
            {
                return;
            }
            int row = GetRowCount(alias);
            AddRow(new MultiRowCoord(alias, "", row));
            SetValues(args[3], row, values);
        }

        /// <summary>
        /// Значения активной строки таблицы из справочника; args - как у AddDocAlias
        /// </summary>
        public virtual void EditDocAlias(string[] args)
        {
            string alias = m_schema.ResolveAlias(args[0]);
            IDataCoordinates coord = GetActiveCoord();
            if (coord == null || !alias.Equals(coord.Alias, StringComparison.InvariantCultureIgnoreCase) || coord.GetRowNum() >= GetRowCount(alias))
            {
                MessageBox.Show("Выберите строку таблицы для изменения.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string[] values = ChooseFromDictionary(args[1], args[2], args[4], args[5]);
            if (values != null)
            {
                SetValues(args[3], coord.GetRowNum(), values);
            }
        }

        /// <summary>Удаляет все строки таблиц с номерами args</summary>
        public virtual void DelDocAlias(string[] args)
        {
            foreach (string number in args)
            {
                DataTable table = Table(m_schema.ResolveAlias(number));
                if (table != null)
                {
                    table.Rows.Clear();
                }
            }
        }

        /// <summary>
        /// Заполнены ли обязательные поля (атрибут required) основной строки; о первом незаполненном - сообщение
        /// </summary>
        private bool HasRequiredFields()
        {
            foreach (ColumnDescription cd in m_schema.ControlsList)
            {
                if (cd.Attributes["required"] == "true" && Misc.IsStringEmpty(GetValue(new DataCoordinates(GetAlias(cd), cd.FieldData))))
                {
                    MessageBox.Show(String.Format("Не заполнено обязательное поле \"{0}\". Документ не сохранен.", cd.Title), "Внимание",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Сохраняет документ в локальный кэш; новый документ получает отрицательный (локальный) линк; false - не
        /// заполнены обязательные поля
        /// </summary>
        public bool SaveToLocal()
        {
            if (CheckRequiredFields && !HasRequiredFields())
            {
                return false;
            }
            if (IsNewDocument)
            {
                do
                {
                    m_link = "-" + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond % int.MaxValue);
                }
                while (IsCached);
            }
            ObjectManager.SaveAsObjectCache(this, m_documentValues);
            return true;
        }

        /// <summary>Добавляет документ (локальный или только что сохраненный) в список, из которого он открыт</summary>
        public void AddToList()
        {
            var list = m_docList as DocumentList;
            if (list != null)
            {
                list.AddLocalDocument(this);
            }
        }

        /// <summary>Сохраняет документ на сервере без контроля; линк сохраненного документа, null - не сохранен</summary>
        public virtual object AddDocSave(object[] args)
        {
            return SaveToServer(m_link, true);
        }

        /// <summary>Сохраняет документ на сервере с контролем (CHECK); линк сохраненного документа, null - не сохранен</summary>
        public virtual object AddDocSaveEx(object[] args)
        {
            return SaveToServer(m_link, false);
        }

        /// <summary>
        /// Сохраняет отредактированный серверный документ link (SAVE_DOC) с контролем; новый или локальный - нельзя
        /// </summary>
        public virtual object EditDocSave(string link, object[] args)
        {
            if (!IsServerLink(link))
            {
                MessageBox.Show("Документ еще не сохранен на сервере.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return SaveToServer(link, false);
        }

        private static bool IsServerLink(string link)
        {
            return !Misc.IsStringEmpty(link) && link != "0" && !link.StartsWith("-");
        }

        /// <summary>
        /// Сохранение на сервере (SD): значения документа - строки SYS_TABLE под идентификатором запроса; новый документ
        /// сохраняет SAVE, серверный - SAVE_DOC (идентификатор - в #SAVE_RID). После сохранения документ загружается с
        /// сервера заново, его строка в списке обновляется (новый - список загружается заново), локальная копия
        /// удаляется; протоколы контроля и сохранения показываются. Линк сохраненного документа, null - не сохранен
        /// </summary>
        protected string SaveToServer(string link, bool skipControl)
        {
            if (CheckRequiredFields && !HasRequiredFields())
            {
                return null;
            }
            bool newSave = !IsServerLink(link);
            bool primary = newSave && m_schema is PrimaryDocumentSchema;
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (CommonUtils.ShowErrMsg(sgr, primary ? "Ошибка передачи файла первичного документа. " : "Ошибка сохранения документа. ")
                || primary && !AddPrimaryFile(sgr.Service))
            {
                return null;
            }
            string rid = Guid.NewGuid().ToString();
            string values = GetSaveSql(rid);
            byte[] data = Misc.SerializeAndCompress(new[] { String.Format("{0}select '{1}' as RID into #SAVE_RID", values, rid), values });
            SaveDocumentResult result = sgr.Service.SaveDocument(SmartClientSettings.ConnectionString, newSave ? "0" : link, m_schema.ObjectCode, data, skipControl, newSave, rid);
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Документ [{0}, {1}] не сохранен. {2}", m_schema.ObjectCode, link, result.ER));
                if (result.CDR != null && result.CDR.HT != null)
                {
                    ShowProtocol(result.CDR.HT, "Протокол контроля");
                }
                else
                {
                    MessageBox.Show(String.Format("Документ не сохранен. {0}", result.ER), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return null;
            }
            ObjectManager.DeleteFromCache(this);
            m_link = result.LN;
            m_loadedValues = null;
            LoadValues();
            var list = m_docList as DocumentList;
            if (list != null && newSave)
            {
                list.RefreshAsync(true);
            }
            else if (list != null)
            {
                result.D = result.D == null ? null : Misc.UnPackData<DataTable>((byte[])result.D);
                list.UpdateListData(m_link, result, null);
            }
            ShowProtocol(result.HT, "Протокол сохранения");
            return m_link;
        }

        // файл первичного документа
        /// <summary>
        /// Файл нового первичного документа (поле filename) - в хранилище сервиса; путь к нему - в поле path; false -
        /// файл не передан (сообщение показано)
        /// </summary>
        private bool AddPrimaryFile(KSSmartService service)
        {
            string alias = m_schema.ResolveAlias("1");
            ServerResult result = PrimaryManager.AddPrimaryDocument(service, GetText(new DataCoordinates(alias, "filename")));
            if (CommonUtils.ShowErrMsg(result, "Ошибка передачи файла первичного документа. "))
            {
                return false;
            }
            return SetValue(new DataCoordinates(alias, "path"), ((ServerQueryResult)result).D);
        }

        private static void ShowProtocol(byte[] packed, string caption)
        {
            string html = packed == null ? null : Misc.UnPackData<string>(packed);
            if (Misc.IsStringEmpty(html))
            {
                return;
            }
            using (var form = new FormPrint(html) { Text = caption })
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Значения документа - строки SYS_TABLE (RID, CALIAS, ROW_NUM, FIELD, VALUE), по оператору на строку таблицы
        /// </summary>
        private string GetSaveSql(string rid)
        {
            var sql = new StringBuilder();
            foreach (DataTable table in m_documentValues.Tables)
            {
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    sql.Append("insert into SYS_TABLE (RID, CALIAS, ROW_NUM, FIELD, VALUE) values ");
                    sql.Append(String.Join(", ", table.Columns.Cast<DataColumn>().Select(c => String.Format("('{0}', {1}, {2}, {3}, {4})",
                        rid, SqlText(table.TableName), row, SqlText(c.ColumnName), SqlText(table.Rows[row][c])))));
                    sql.AppendLine();
                }
            }
            return sql.ToString();
        }

        /// <summary>Значение - строковый литерал SQL (NULL - пустое); дата - в формате базы</summary>
        private static string SqlText(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            string text = value is DateTime ? DateTimeConverter.ConvertDBDate((DateTime)value) : value is bool ? ((bool)value ? "1" : "0")
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            return "N'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Режим подгрузки сумм (LoadSum): код объекта документа для процедуры подгрузки; пустой - получены не все части
        /// документа (таблицы его схемы, строка основной таблицы)
        /// </summary>
        public virtual string GetLoadSumMode()
        {
            var schema = m_schema as DocumentSchema;
            string missing = schema == null ? null : schema.Relations.Select(r => r.Alias).FirstOrDefault(a => Table(a) == null);
            if (missing != null || GetRowCount(m_schema.ResolveAlias("1")) == 0)
            {
                ClientLogger.Error(String.Format("Документ {0} [{1}] получен не полностью ({2}).", m_schema.ObjectCode, m_link, missing ?? m_schema.ResolveAlias("1")));
                return "";
            }
            return m_schema.ObjectCode;
        }

        /// <summary>
        /// Заменяет строки таблицы алиаса строками table: значения колонок с теми же именами (регистр не важен), затем
        /// представление показывает значения заново
        /// </summary>
        public virtual void SmartReplace(string alias, DataTable table)
        {
            DataTable target = Table(alias);
            if (target == null)
            {
                ClientLogger.Error(String.Format("Нет таблицы {0} в документе {1}.", alias, m_schema.ObjectCode));
                return;
            }
            target.Rows.Clear();
            foreach (DataRow source in table.Rows)
            {
                DataRow row = target.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    if (target.Columns.Contains(column.ColumnName))
                    {
                        row[column.ColumnName] = source[column];
                    }
                }
                target.Rows.Add(row);
            }
            if (AfterRefresh != null)
            {
                AfterRefresh(this, EventArgs.Empty);
            }
        }

        // плагины формы документа: реквизиты печатной формы, перенос кандидатов, заполнение режимом сервера
        /// <summary>
        /// Доп. атрибуты печатной формы (StAdAt: руководитель, главный бухгалтер, исполнитель) корреспондента, линк
        /// которого - в поле key ("номер_таблицы.ПОЛЕ"), - в поля fields (через запятую) с именами атрибутов (BOSS,
        /// BOSS_DOL, BUH_FIO, BUH_DOL, ISP_FIO, ISP_DOL, ISP_PHONE)
        /// </summary>
        public virtual void SetAddAttr(string key, string fields)
        {
            string corrLink = FieldNumber(key);
            if (corrLink == null)
            {
                return;
            }
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (CommonUtils.ShowErrMsg(sgr, "Ошибка получения реквизитов печатной формы. "))
            {
                return;
            }
            ServerQueryResult result = sgr.Service.SetAddAttr(SmartClientSettings.ConnectionString, corrLink);
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения реквизитов печатной формы. ") || result.D == null)
            {
                return;
            }
            DataTable attributes = Misc.UnPackData<DataTable>((byte[])result.D);
            foreach (string[] field in GetCallAliases(fields).Where(f => attributes.Columns.Contains(f[1])))
            {
                object value = attributes.Rows[0][field[1]];
                SetValue(new DataCoordinates(field[0], field[1]), value == DBNull.Value ? null : value);
            }
        }

        /// <summary>Целое значение поля field ("номер_таблицы.ПОЛЕ"); не заполнено (не число) - сообщение и null</summary>
        private string FieldNumber(string field)
        {
            string[][] coord = GetCallAliases(field);
            long number;
            if (coord.Length == 1 && long.TryParse(GetText(new DataCoordinates(coord[0][0], coord[0][1])), out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            MessageBox.Show(String.Format("Не заполнено поле {0}.", field), "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return null;
        }

        /// <summary>
        /// Перенос кандидатов: значения полей from ("номер_таблицы.ПОЛЕ" через запятую) каждой строки их таблицы, где
        /// они заполнены, - в поля to (столько же, одной таблицы): той же строки, если таблица та же, иначе - новой
        /// строки; поля from этой строки очищаются
        /// </summary>
        public virtual void MoveCandidates(string from, string to)
        {
            string[][] source = GetCallAliases(from);
            string[][] target = GetCallAliases(to);
            if (source.Length == 0 || source.Length != target.Length || source.Concat(target).Any(f => !HasColumn(new DataCoordinates(f[0], f[1]))))
            {
                ClientLogger.Error(String.Format("Нет полей переноса [{0}] -> [{1}] в документе {2}.", from, to, m_schema.ObjectCode));
                return;
            }
            bool sameRow = source[0][0].Equals(target[0][0], StringComparison.InvariantCultureIgnoreCase);
            for (int row = 0; row < GetRowCount(source[0][0]); row++)
            {
                object[] values = source.Select(f => GetValue(new MultiRowCoord(f[0], f[1], row))).ToArray();
                if (values.All(Misc.IsStringEmpty))
                {
                    continue;
                }
                int targetRow = sameRow ? row : GetRowCount(target[0][0]);
                if (!sameRow)
                {
                    AddRow(new MultiRowCoord(target[0][0], "", targetRow));
                }
                for (int i = 0; i < source.Length; i++)
                {
                    SetValue(new MultiRowCoord(source[i][0], source[i][1], row), null);
                }
                for (int i = 0; i < target.Length; i++)
                {
                    SetValue(new MultiRowCoord(target[i][0], target[i][1], targetRow), values[i]);
                }
            }
        }

        /// <summary>
        /// Заполнение документа режимом сервера (BDSV: DOC_ALL_MODE_EXEC): args - режим, затем пары: имя параметра и
        /// поле документа ("номер_таблицы.ПОЛЕ") с его целым значением. Таблицы результата - в таблицы документа по
        /// номерам (1, 2...): непустые значения - в поля с теми же именами (кроме линка), недостающие строки добавляются
        /// </summary>
        public virtual void bStringfDS(string[] args)
        {
            if (args == null || args.Length % 2 == 0)
            {
                ClientLogger.Error("Некорректные аргументы вызова модуля bStringfDS.");
                MessageBox.Show("Некорректные аргументы вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            var parameters = new List<object[]>();
            for (int i = 1; i < args.Length; i += 2)
            {
                string value = FieldNumber(args[i + 1]);
                if (value == null)
                {
                    return;
                }
                parameters.Add(new object[] { args[i], value });
            }
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (CommonUtils.ShowErrMsg(sgr, "Ошибка заполнения документа. "))
            {
                return;
            }
            ServerQueryResult result = sgr.Service.BindDSSV(SmartClientSettings.ConnectionString, IsNewDocument ? "0" : m_link,
                "'" + m_schema.ObjectCode.Replace("'", "''") + "'", "'" + args[0].Replace("'", "''") + "'", parameters.ToArray());
            if (CommonUtils.ShowErrMsg(result, "Ошибка заполнения документа. "))
            {
                return;
            }
            DataSet data = Misc.UnPackData<DataSet>((byte[])result.D);
            for (int t = 0; t < data.Tables.Count; t++)
            {
                string alias = m_schema.ResolveAlias((t + 1).ToString(CultureInfo.InvariantCulture));
                DataTable table = data.Tables[t];
                for (int row = 0; row < table.Rows.Count && Table(alias) != null; row++)
                {
                    if (row >= GetRowCount(alias))
                    {
                        AddRow(new MultiRowCoord(alias, "", row));
                    }
                    foreach (DataColumn column in table.Columns)
                    {
                        if (table.Rows[row][column] != DBNull.Value && !column.ColumnName.Equals(m_schema.CloseCode, StringComparison.InvariantCultureIgnoreCase))
                        {
                            SetValue(new MultiRowCoord(alias, column.ColumnName, row), table.Rows[row][column]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Делает документ новой копией себя: загружает значения, линк - новый документ. Исходный документ,
        /// которого не было в кэше, в кэш не сохраняется
        /// </summary>
        public bool MakeCopy(LinkCopyMode linkCopyMode)
        {
            if (!LoadFromStore())
            {
                ClientLogger.Error(String.Format("Не удалось загрузить документ [{0}, {1}] для копирования ({2}).", m_schema.ObjectCode, m_link, linkCopyMode));
                return false;
            }
            FillDocument();
            m_link = "0";
            return true;
        }

        /// <summary>
        /// Копирует документ в локальные (черновики) в фоне; по завершении - событие Copied
        /// </summary>
        public void CopyToDraftAsync(LinkCopyMode linkCopyMode)
        {
            Utils.StartToWork(
                (sender, e) => e.Result = MakeCopy(linkCopyMode) ? OperationResult.Success : OperationResult.Error,
                (sender, e) =>
                {
                    var result = e.Error == null ? (OperationResult)e.Result : OperationResult.Error;
                    if (result == OperationResult.Success)
                    {
                        SaveToLocal();
                    }
                    if (Copied != null)
                    {
                        Copied(this, result);
                    }
                });
        }

        public virtual ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult result = service.GetDocumentValues(SmartClientSettings.ConnectionString, m_schema.ObjectCode, m_link, false, null);
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения документа [{0}, {1}] на сервисе. {2}", m_schema.ObjectCode, m_link, result.L));
                return result;
            }
            return StoreLoaded(result);
        }

        /// <summary>Значения документа из успешного результата (упакованный DataSet) - в загруженные и в D результата</summary>
        protected ServerResult StoreLoaded(ServerQueryResult result)
        {
            m_loadedValues = Misc.UnPackData<DataSet>((byte[])result.D);
            result.D = m_loadedValues;
            return result;
        }

        #region ICacheable

        public bool IsCacheable
        {
            get { return true; }
        }

        public bool IsDownloadForced
        {
            get { return false; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataSet) };
        }

        public string GetSaveId()
        {
            return String.Format("{0}#{1}", m_schema.ObjectCode, m_link);
        }

        public object LoadCached(object data)
        {
            m_loadedValues = (DataSet)data;
            return m_loadedValues;
        }

        #endregion
    }
}
