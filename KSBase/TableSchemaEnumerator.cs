/*
 * Wraps the dictionary's own enumerator so that Current yields the TableSchema value instead of
 * the key/value pair. MoveNext and Reset are passed straight through, so order and end-of-sequence
 * follow the dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Перечислитель коллекции таблиц-описаний
    /// </summary>
    public class TableSchemaEnumerator : IEnumerator
    {
        /// <summary>
        /// Словарь со схемами таблиц
        /// </summary>
        private readonly Dictionary<string, TableSchema> m_tableSchemas;
        /// <summary>
        /// Перечислитель, используемый для "обхода" коллекции
        /// </summary>
        private readonly IEnumerator m_enumerator;

        public TableSchemaEnumerator(Dictionary<string, TableSchema> tableSchemas)
        {
            m_tableSchemas = tableSchemas;
            // This is the dictionary's own enumerator, so changing the dictionary during
            // enumeration makes the next MoveNext throw InvalidOperationException.
            m_enumerator = m_tableSchemas.GetEnumerator();
        }

        #region IEnumerator Members

        public bool MoveNext()
        {
            return m_enumerator.MoveNext();
        }

        public void Reset()
        {
            m_enumerator.Reset();
        }

        public object Current
        {
            // The boxed KeyValuePair is unboxed and only its value is returned; the table name key
            // is dropped.
            get { return ((KeyValuePair<string, TableSchema>)m_enumerator.Current).Value; }
        }

        #endregion
    }
}
