namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Список документов, загружаемый через ObjectManager
    /// </summary>
    public interface IDocumentList : IGetable, ILoadResult, ICacheable
    {
        IDocumentSchema Schema { get; }
    }
}
