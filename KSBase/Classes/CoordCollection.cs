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
        /// Keys are upper-cased with the current culture. The outer dictionary is case-sensitive,
        /// so entries added directly with lower-case keys are not found here.
        /// </summary>
        public object GetValue(string tblName, string colName)
        {
            string tBlName = tblName.ToUpper();
            string cOlName = colName.ToUpper();

            if (!ContainsKey(tBlName))
                return null;

            if (this[tBlName].ContainsKey(cOlName))
            {
                return this[tBlName][cOlName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the inner dictionary on first use. An existing value is overwritten, never
        /// duplicated.
        /// </summary>
        public void SetValue(string tblName, string colName, T value)
        {
            string tBlName = tblName.ToUpper();
            string cOlName = colName.ToUpper();
            if (!ContainsKey(tBlName))
            {
                // The new inner dictionary ignores case; a table added through Add directly keeps
                // whatever comparer it was given.
                var temp = new Dictionary<string, T>(StringComparer.InvariantCultureIgnoreCase);
                temp.Add(cOlName, value);
                Add(tBlName, temp);
                return;
            }

            if (this[tBlName].ContainsKey(cOlName))
            {
                this[tBlName][cOlName] = value;
            }
            else
            {
                this[tBlName].Add(cOlName, value);
            }
        }
    }
}
