/*
 * Holds the schema of one object, loaded from the service or from the cache as an ObjectSchema.
 * InitModel copies out the object properties, the list columns, the form fields, the aliases and
 * the relations. GetFromWebService and LoadCached both go through InitModel, so both paths fill
 * the same state. m_model is set only after every field was read, so DocumentValues and
 * TableSchemas stay null until a load succeeds. The ICacheable members serialize the ObjectSchema
 * under the object code followed by "_schema".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема документа (GSh): свойства объекта (obj), поля формы и колонки списка (GET_OBJECT_FIELDS: view - список,
    /// edit - форма), алиасы таблиц (EDIT_ALIASES), пустые таблицы документа (EDIT @Link=-1)
    /// </summary>
    public class DocumentSchema : IDocumentSchema, ILoadResult, IGetable, ICacheable
    {
        private readonly string m_objectCode;
        private readonly List<ColumnDescription> m_controls = new List<ColumnDescription>();
        private readonly List<ColumnDescription> m_listColumns = new List<ColumnDescription>();
        private DataTable m_aliases;
        private ObjectSchema m_model;

        public DocumentSchema(string objectCode)
        {
            m_objectCode = objectCode;
            Relations = new RelationCollection();
            // CloseCode defaults to "LINK" and is replaced only by a non-empty CLOSE_CODE
            // property.
            CloseCode = "LINK";
        }

        public virtual string ObjectCode
        {
            get { return m_objectCode; }
        }

        public string ObjectName { get; private set; }

        public string ObjectLink { get; private set; }

        public string CloseCode { get; private set; }

        public string RemoveObjectMethodSQL { get; private set; }

        public string ObjectInitEditMethod { get; private set; }

        /// <summary>Права пользователя на объект (маска)</summary>
        public int ObjectAccess { get; private set; }

        public IEnumerable ControlsList
        {
            get { return m_controls; }
        }

        public IEnumerable DocListColumns
        {
            get { return m_listColumns; }
        }

        /// <summary>Таблицы документа</summary>
        public RelationCollection Relations { get; private set; }

        public ServerResult LoadResult { get; set; }

        /// <summary>Пустые таблицы документа, по алиасам</summary>
        internal DataSet DocumentValues
        {
            get { return m_model == null ? null : m_model.DocumentValues; }
        }

        public string ResolveAlias(string num)
        {
            if (m_aliases != null)
            {
                foreach (DataRow row in m_aliases.Rows)
                {
                    // A linear scan by the trimmed orders value. It returns the lower-cased,
                    // trimmed alias, or num itself when there is no alias table or no row matches;
                    // for example, "2" with no match stays "2".
                    if (Convert.ToString(row["orders"]).Trim() == num)
                    {
                        return Convert.ToString(row["calias"]).ToLower().Trim();
                    }
                }
            }
            return num;
        }

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult result = service.GetSchema(SmartClientSettings.ConnectionString, ObjectCode);
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения схемы {0} на сервисе. {1}", ObjectCode, result.L));
                return result;
            }
            var schema = Misc.UnPackData<ObjectSchema>((byte[])result.D);
            result.D = schema;
            // A schema without properties or fields turns the result into a failure: the same
            // message goes into U and L, and D is cleared.
            if (InitModel(schema) == null)
            {
                result.D = null;
                result.S = false;
                result.U = result.L = String.Format("Не удалось получить схему объекта {0}.", ObjectCode);
            }
            return result;
        }

        /// <summary>
        /// Заполняет схему из данных сервера; null - данных объекта нет
        /// </summary>
        protected virtual object InitModel(ObjectSchema schemaObject)
        {
            // Needs at least one property row and the fields data set, and reads only the first
            // property row.
            if (schemaObject.ObjectProperties == null || schemaObject.ObjectProperties.Tables[0].Rows.Count == 0 || schemaObject.ObjectFields == null)
            {
                ClientLogger.Error(String.Format("Нет свойств или полей объекта {0}.", ObjectCode));
                return null;
            }
            DataRow properties = schemaObject.ObjectProperties.Tables[0].Rows[0];
            ObjectName = ColumnDescription.Get(properties, "NAME");
            ObjectLink = ColumnDescription.Get(properties, "LINK");
            RemoveObjectMethodSQL = ColumnDescription.Get(properties, "REMOVE_METHOD");
            ObjectInitEditMethod = ColumnDescription.Get(properties, "INIT_EDIT_METHOD");
            if (!Misc.IsStringEmpty(ColumnDescription.Get(properties, "CLOSE_CODE")))
            {
                CloseCode = ColumnDescription.Get(properties, "CLOSE_CODE");
            }
            int access;
            // A missing or non-numeric ACCESS gives mask 0.
            ObjectAccess = int.TryParse(ColumnDescription.Get(properties, "ACCESS"), out access) ? access : 0;

            // Tables[0] of the fields set feeds the list columns and Tables[1] feeds the form
            // fields. Both lists are cleared first, so a reload does not duplicate entries.
            m_listColumns.Clear();
            foreach (DataRow row in schemaObject.ObjectFields.Tables[0].Rows)
            {
                m_listColumns.Add(new ColumnDescription(row));
            }
            m_controls.Clear();
            foreach (DataRow row in schemaObject.ObjectFields.Tables[1].Rows)
            {
                m_controls.Add(new ColumnDescription(row));
            }
            m_aliases = schemaObject.ObjectAliases == null ? null : schemaObject.ObjectAliases.Tables[0];
            Relations.Clear();
            if (m_aliases != null)
            {
                foreach (DataRow row in m_aliases.Rows)
                {
                    string alias = Convert.ToString(row["calias"]).ToLower().Trim();
                    // Several alias rows may share one alias. Only the first creates a relation,
                    // carrying its orders value.
                    if (!Relations.Contains(alias))
                    {
                        Relations.Add(new Relation(alias, 0, "", Convert.ToString(row["orders"]).Trim()));
                    }
                }
            }
            m_model = schemaObject;
            // A non-null return signals success to both GetFromWebService and LoadCached.
            return m_model;
        }

        // электронный обмен
        /// <summary>Схемы таблиц документа (GSh: пустые таблицы EDIT по алиасам); null - схема не загружена</summary>
        public TableSchemaCollection TableSchemas
        {
            // Builds a new collection on every read.
            get { return m_model == null || m_model.SchemaTables == null ? null : new TableSchemaCollection(m_model.SchemaTables); }
        }

        #region ICacheable

        public bool IsCacheable
        {
            get { return true; }
        }

        /// <summary>Схема берется с сервера, из кэша - только без связи с ним</summary>
        public bool IsDownloadForced
        {
            get { return true; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(ObjectSchema) };
        }

        public string GetSaveId()
        {
            // For example, object code DOC gives the cache key "DOC_schema".
            return String.Format("{0}_schema", ObjectCode);
        }

        public object LoadCached(object data)
        {
            // Cached data goes through the same InitModel as a download, so it also returns null
            // when the cached schema lacks properties or fields.
            return InitModel((ObjectSchema)data);
        }

        #endregion
    }
}
