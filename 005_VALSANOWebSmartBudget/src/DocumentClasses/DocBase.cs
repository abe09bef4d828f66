using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Основа документа: схема, линк и доступ к данным по координатам
    /// </summary>
    public abstract class DocBase : IDocument
    {
        public abstract IDocumentSchema Schema { get; }

        public abstract string Link { get; }

        public abstract bool HasColumn(IDataCoordinates coord);

        public abstract object GetValue(IDataCoordinates coord);
    }
}
