namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Данные документа по координатам (алиас таблицы, поле, строка)
    /// </summary>
    public interface IDocBase
    {
        IDocumentSchema Schema { get; }

        bool HasColumn(IDataCoordinates coord);

        object GetValue(IDataCoordinates coord);

        string GetText(IDataCoordinates coord);

        bool SetValue(IDataCoordinates coord, object value);

        int GetRowCount(string alias);
    }
}
