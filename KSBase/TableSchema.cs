/*
 * Builds a column-name-to-type map from a schema DataTable whose rows carry ColumnName,
 * ProviderType and ColumnSize, and renders it as CREATE TABLE text for a SQL Server temporary
 * table, taking each column's type text from TypeContainer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public class TableSchema
    {
        /// <summary>
        /// Case-insensitive, so the indexer and Contains accept any casing of the lowercased names
        /// stored by the constructor.
        /// </summary>
        private readonly Dictionary<string, TypeContainer> m_columnTypes = new Dictionary<string, TypeContainer>(StringComparer.InvariantCultureIgnoreCase);
        private readonly string m_tableName;

        public Dictionary<string, TypeContainer> ColumnTypes
        {
            get { return m_columnTypes; }
        }

        public string TableName
        {
            get { return m_tableName; }
        }

        public string SqlScriptCreate
        {
            get
            {
                var sb = new StringBuilder();
                // The # prefix makes a local temporary table; table T with id Int and name VarChar
                // 50 gives CREATE TABLE #T ([id] Int,[name] VarChar(50)), and an empty schema
                // gives CREATE TABLE #T ().
                sb.AppendFormat("CREATE TABLE #{0} (", TableName);
                foreach (string colName in m_columnTypes.Keys)
                {
                    // Doubling ] keeps a bracket inside a column name from ending the quoted
                    // identifier.
                    sb.AppendFormat("[{0}] {1},", colName.Replace("]", "]]"), m_columnTypes[colName].ToString());
                }
                return String.Format("{0})", sb.ToString().TrimEnd(','));
            }
        }

        /// <summary>
        /// Возвращает тип колонки по имени.
        /// </summary>
        /// <param name="columnName">Имя</param>
        /// <returns></returns>
        public TypeContainer this[string columnName]
        {
            get
            {
                // Throws with the column and table names in the message instead of the
                // dictionary's bare KeyNotFoundException.
                if (!m_columnTypes.ContainsKey(columnName))
                {
                    throw new KeyNotFoundException(string.Format("Колонка {0} не найдена в списке колонок схемы таблицы {1}", columnName, TableName));
                }
                return m_columnTypes[columnName];
            }
        }

        /// <summary>
        /// Конструктор класса TableSchema.
        /// </summary>
        /// <param name="schemaTable">Таблица, содержащаю инфо только о схеме.</param>
        public TableSchema(DataTable schemaTable)
        {
            if (schemaTable == null)
            {
                ClientLogger.Error("Не инициализирована таблица схема schemaTable = null");
                throw new ArgumentNullException("schemaTable", "Не инициализирована таблица.");
            }
            m_tableName = schemaTable.TableName;
            foreach (DataRow row in schemaTable.Rows)
            {
                string name = row["ColumnName"].ToString().ToLower();
                // Unboxing requires ProviderType and ColumnSize to hold boxed integers, or
                // InvalidCastException is thrown; two names equal after lowercasing make Add throw
                // ArgumentException.
                var type = (SqlDbType)row["ProviderType"];
                int size = (int)row["ColumnSize"];
                m_columnTypes.Add(name, new TypeContainer(type, size));
            }
        }

        /// <summary>
        /// Проверяет наличие колонки
        /// </summary>
        /// <param name="columnName">Имя колонки</param>
        /// <returns></returns>
        public bool Contains(string columnName)
        {
            return m_columnTypes.ContainsKey(columnName);
        }
    }
}
