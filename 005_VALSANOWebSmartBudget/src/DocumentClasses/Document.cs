using System;
using System.Data;
using System.Linq;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ: таблицы значений по алиасам схемы (EDIT), загружаемые с сервера (GDcVls) или из локального кэша.
    /// Линк "0" - новый документ, отрицательный - локальный, не сохраненный на сервере
    /// </summary>
    public class Document : DocBase, IGetable, ILoadResult, ICacheable
    {
        /// <summary>Загруженные значения (с сервера или из кэша)</summary>
        protected DataSet m_loadedValues;
        /// <summary>Значения документа</summary>
        protected DataSet m_documentValues;
        protected string m_link;
        /// <summary>Список документов, из которого открыт документ</summary>
        protected IDocumentList m_docList;
        private readonly IDocumentSchema m_schema;

        public Document(IDocumentSchema schema, string link, IDocumentList docList)
        {
            m_schema = schema;
            m_link = link;
            m_docList = docList;
            CheckRequiredFields = true;
        }

        /// <summary>Копирование документа (CopyToDraftAsync) завершено</summary>
        public event AsyncCompletedHandler Copied;

        public override IDocumentSchema Schema
        {
            get { return m_schema; }
        }

        public override string Link
        {
            get { return m_link; }
        }

        public ServerResult LoadResult { get; set; }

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
            get { return !IsNewDocument && !m_link.StartsWith("-"); }
        }

        /// <summary>Проверять обязательные поля при сохранении</summary>
        public bool CheckRequiredFields { get; set; }

        /// <summary>
        /// Значения нового документа: пустые таблицы схемы, в основной таблице - одна строка
        /// </summary>
        public virtual void Init()
        {
            var schema = m_schema as DocumentSchema;
            m_documentValues = schema != null && schema.DocumentValues != null ? schema.DocumentValues.Copy() : new DataSet();
            string main = m_schema.ResolveAlias("1");
            if (m_documentValues.Tables.Contains(main) && m_documentValues.Tables[main].Rows.Count == 0)
            {
                m_documentValues.Tables[main].Rows.Add(m_documentValues.Tables[main].NewRow());
            }
        }

        /// <summary>Значения документа из загруженных</summary>
        public void FillDocument()
        {
            if (m_loadedValues != null)
            {
                m_documentValues = m_loadedValues.Copy();
            }
        }

        private DataTable Table(string alias)
        {
            return m_documentValues != null && m_documentValues.Tables.Contains(alias) ? m_documentValues.Tables[alias] : null;
        }

        public override bool HasColumn(IDataCoordinates coord)
        {
            DataTable table = Table(coord.Alias);
            return table != null && table.Columns.Contains(coord.Field);
        }

        public override object GetValue(IDataCoordinates coord)
        {
            int row = coord.GetRowNum();
            if (!HasColumn(coord) || row >= Table(coord.Alias).Rows.Count)
            {
                return null;
            }
            object value = Table(coord.Alias).Rows[row][coord.Field];
            return value == DBNull.Value ? null : value;
        }

        public string GetText(IDataCoordinates coord)
        {
            object value = GetValue(coord);
            return Misc.IsStringEmpty(value) ? "" : value.ToString();
        }

        public bool SetValue(IDataCoordinates coord, object value)
        {
            int row = coord.GetRowNum();
            if (!HasColumn(coord) || row >= Table(coord.Alias).Rows.Count)
            {
                ClientLogger.Error(String.Format("Нет поля {0} в документе {1}.", coord, m_link));
                return false;
            }
            try
            {
                Table(coord.Alias).Rows[row][coord.Field] = value ?? DBNull.Value;
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка записи значения {0} в поле {1}. ", value, coord), ex);
                return false;
            }
        }

        public int GetRowCount(string alias)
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

        /// <summary>
        /// Сохраняет документ в локальный кэш; новый документ получает отрицательный (локальный) линк
        /// </summary>
        public void SaveToLocal()
        {
            if (IsNewDocument)
            {
                do
                {
                    m_link = "-" + DateTime.Now.ToString("yyMMddHHmmssfff");
                }
                while (IsCached);
            }
            ObjectManager.SaveAsObjectCache(this, m_documentValues);
        }

        /// <summary>
        /// Делает документ новой копией себя: загружает значения, линк - новый документ. Исходный документ,
        /// попавший в кэш только ради копии, из кэша удаляется
        /// </summary>
        public bool MakeCopy(LinkCopyMode linkCopyMode)
        {
            bool wasCached = IsCached;
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager == null || manager.Load() == null)
            {
                ClientLogger.Error(String.Format("Не удалось загрузить документ [{0}, {1}] для копирования ({2}).", m_schema.ObjectCode, m_link, linkCopyMode));
                return false;
            }
            if (!wasCached)
            {
                ObjectManager.DeleteFromCache(this);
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
                },
                null);
        }

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult result = service.GetDocumentValues(SmartClientSettings.ConnectionString, m_schema.ObjectCode, m_link, false, null);
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения документа [{0}, {1}] на сервисе. {2}", m_schema.ObjectCode, m_link, result.L));
                return result;
            }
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
