/*
 * Document whose loaded values consist solely of a table passed in by the caller.
 */
using System.Data;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ для окна выбора кода/показателя
    /// </summary>
    public class BasisesDocument : Document
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="schema"></param>
        public BasisesDocument(IDocumentSchema schema)
            : base(schema, "0", null)
        {
        }

        public void LoadBasisValues(DataTable table)
        {
            // The copy keeps the DataSet's settings but drops its tables, leaving the supplied
            // table as the only one. That table must not already belong to another DataSet.
            m_loadedValues = m_documentValues.Copy();
            m_loadedValues.Tables.Clear();

            m_loadedValues.Tables.Add(table);
        }
    }
}
