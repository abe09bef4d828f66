/*
 * Two-level map from table name to column name to value; both names are upper-cased on the way in,
 * so lookups ignore case.
 */
using System;
using System.Collections.Generic;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Коллекция координат
    /// </summary>
    [Serializable]
    public class CoordCollection<T> : Dictionary<string, Dictionary<string, T>>
    {
        /// <summary>
        /// Returns null when the table or column is missing; after SetValue("budget","sum",5),
        /// GetValue("Budget","Sum") gives a boxed 5.
        /// </summary>
        public object GetValue(string tblName, string colName)
        {
            string tableUp = tblName.ToUpper();
            string columnUp = colName.ToUpper();

            if (!ContainsKey(tableUp))
                return null;

            if (this[tableUp].ContainsKey(columnUp))
            {
                return this[tableUp][columnUp];
            }
            else
            {
                return null;
            }
        }

        public void SetValue(string tblName, string colName, T value)
        {
            string tableUp = tblName.ToUpper();
            string columnUp = colName.ToUpper();
            if (!ContainsKey(tableUp))
            {
                // The inner dictionary also ignores case, while the outer one relies only on
                // upper-casing; a null name throws NullReferenceException.
                var tableColumns = new Dictionary<string, T>(StringComparer.InvariantCultureIgnoreCase);
                tableColumns.Add(columnUp, value);
                Add(tableUp, tableColumns);
                return;
            }

            if (this[tableUp].ContainsKey(columnUp))
            {
                this[tableUp][columnUp] = value;
            }
            else
            {
                this[tableUp].Add(columnUp, value);
            }
        }
    }
}
