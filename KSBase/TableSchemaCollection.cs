/*
 * Builds one TableSchema per table of a DataSet and stores them by table name, ignoring letter
 * case. The indexer returns a schema by name, and Contains lets callers test a name first.
 * Enumerating the collection yields TableSchema objects through TableSchemaEnumerator, and
 * SqlScriptCreate joins the creation script of each schema in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Коллекция таблиц-описаний
    /// </summary>
    public class TableSchemaCollection : IEnumerable
    {
        /// <summary>
        /// Словарь, хранящий таблицы-описания
        /// </summary>
        private readonly Dictionary<string, TableSchema> m_tableSchemas = new Dictionary<string, TableSchema>(StringComparer.InvariantCultureIgnoreCase);

        public int Count
        {
            get { return m_tableSchemas.Count; }
        }

        public string SqlScriptCreate
        {
            get
            {
                StringBuilder res = new StringBuilder();
                // Each schema's script is followed by a line break; an empty collection yields an
                // empty string.
                foreach (TableSchema tableSchema in this)
                {
                    res.AppendLine(tableSchema.SqlScriptCreate);
                }
                return res.ToString();
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="schemaDataSet">Набор данных со схемами таблиц</param>
        public TableSchemaCollection(DataSet schemaDataSet)
        {
            // A null DataSet is logged and then rejected with ArgumentNullException.
            if (schemaDataSet == null)
            {
                ClientLogger.Error("Датасет с таблицами схемами schemaDataSet == null");
                throw new ArgumentNullException("schemaDataSet", "Не инициализирован датасет схем.");
            }
            foreach (DataTable tableSchema in schemaDataSet.Tables)
            {
                TableSchema schema = new TableSchema(tableSchema);
                // Dictionary.Add throws ArgumentException for a name already present, for example
                // two tables whose names differ only in letter case.
                m_tableSchemas.Add(tableSchema.TableName, schema);
            }
        }

        public bool Contains(string tableName)
        {
            return m_tableSchemas.ContainsKey(tableName);
        }

        /// <summary>
        /// Индексатор
        /// </summary>
        /// <param name="tableName">Имя таблицы</param>
        /// <returns>Описание таблицы</returns>
        public TableSchema this[string tableName]
        {
            get
            {
                // An unknown name throws KeyNotFoundException with the table name in the message,
                // rather than returning null.
                if (!m_tableSchemas.ContainsKey(tableName))
                {
                    throw new KeyNotFoundException(string.Format("Таблица {0} не найдена в списке таблиц.", tableName));
                }
                return m_tableSchemas[tableName];
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Метод получения перечислителя
        /// </summary>
        /// <returns>Перечислитель</returns>
        public IEnumerator GetEnumerator()
        {
            // Each call creates a fresh enumerator over the live dictionary, not over a snapshot.
            return new TableSchemaEnumerator(m_tableSchemas);
        }

        #endregion
    }
}
