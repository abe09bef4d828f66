using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Entities
{
    /// <summary>
    /// Список первичных документов
    /// </summary>
    public interface IPrimaryDocumentList : IDocumentList
    {
    }
}
