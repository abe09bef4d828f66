/*
 * Abstract base for documents. It keeps only the link in m_link, settable from subclasses, and
 * leaves the schema and all coordinate-based reads, writes and row counts to derived classes.
 */
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Основа документа: схема, линк и доступ к данным по координатам
    /// </summary>
    public abstract class DocBase : IDocument
    {
        protected string m_link;

        public abstract IDocumentSchema Schema { get; }

        public string Link
        {
            get { return m_link; }
            protected set { m_link = value; }
        }

        public abstract bool HasColumn(IDataCoordinates coord);

        public abstract object GetValue(IDataCoordinates coord);

        public abstract string GetText(IDataCoordinates coord);

        public abstract bool SetValue(IDataCoordinates coord, object value);

        public abstract int GetRowCount(string alias);
    }
}
