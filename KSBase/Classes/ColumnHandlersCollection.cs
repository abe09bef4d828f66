/*
 * Keeps lists of ColumnHandler delegates keyed by table alias and then column name, both
 * upper-cased, together with a general ColumnChanged event, and runs them when a cell value
 * changes. ExecuteHandlers runs every ColumnChanged subscriber first. If all of them return true
 * and the table has entries, it runs the table-wide list, stored under an empty column name, and
 * then the list for the cell's own column. A false at any stage makes the whole call return false.
 */
using System.Collections.Generic;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Classes
{
    public class ColumnHandlersCollection
    {
        /// <summary>
        /// The outer key is the upper-cased table name and the inner key is the upper-cased column
        /// name; each pair maps to its own handler list.
        /// </summary>
        private readonly CoordCollection<List<ColumnHandler>> m_handlers = new CoordCollection<List<ColumnHandler>>();

        public event ColumnHandler ColumnChanged;

        /// <summary>
        /// Добавление обработчика изменения значения ячейки 
        /// </summary>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="columnName">Имя столбца</param>
        /// <param name="handler">Делегат</param>
        public void AddColumnHandler(string tableName, string columnName, ColumnHandler handler)
        {
            // При добавлении инициализируем CoordCollection
            string tableUp = tableName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
            string columnUp = columnName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
            // An empty list is stored the first time a table/column pair is seen, so the lookups
            // below always find a list.
            if (!m_handlers.ContainsKey(tableUp) || !m_handlers[tableUp].ContainsKey(columnUp))
                m_handlers.SetValue(tableUp, columnUp, new List<ColumnHandler>());
            Dictionary<string, List<ColumnHandler>> tableColumns = m_handlers[tableUp];
            // Delegate equality is used here, so the same method on the same target is registered
            // only once per column.
            if (tableColumns[columnUp].Contains(handler)) return; //уже есть такой обработчик - не добавляем
            tableColumns[columnUp].Add(handler);
        }

        /// <summary>
        /// Вызов обработчиков для определенной ячейки
        /// </summary>
        /// <param name="coord">Координаты</param>
        /// <param name="value">Значение</param>
        public bool ExecuteHandlers(IDataCoordinates coord, object value)
        {
            string tableIndex = coord.Alias.ToUpper();
            bool result = true;
            // The general ColumnChanged event runs first; any of its subscribers returning false
            // stops all table handlers.
            if (ColumnChanged != null)
            {
                foreach (ColumnHandler handler in ColumnChanged.GetInvocationList())
                {
                    // The handler is called before the && test, so every subscriber runs even
                    // after one has returned false.
                    result = handler(coord, value) && result;
                }
            }
            if (!m_handlers.ContainsKey(tableIndex) || !result)
                return result;

            // Table-wide handlers are those added with an empty column name; && means the column's
            // own handlers run only if the table-wide ones returned true.
            result = ExecuteColumnHandlers(coord.SmartCopy(coord.Alias, ""), value);
            result = result && ExecuteColumnHandlers(coord, value);
            return result;
        }

        public bool ExecuteColumnHandlers(IDataCoordinates coord, object value)
        {
            string tableIndex = coord.Alias.ToUpper();
            // A table or column with no registered handlers counts as success.
            if (!m_handlers.ContainsKey(tableIndex))
                return true;

            string columnIndex = coord.Field.ToUpper();
            Dictionary<string, List<ColumnHandler>> tableColumns = m_handlers[tableIndex];
            if (!tableColumns.ContainsKey(columnIndex))
                return true;

            bool result = true;
            List<ColumnHandler> handlersCollection = m_handlers[tableIndex][columnIndex];
            foreach (ColumnHandler handler in handlersCollection)
            {
                // Once a handler returns false, the short-circuit skips every later handler in the
                // list.
                result = result && handler(coord, value);
            }
            return result;
        }
    }
}
