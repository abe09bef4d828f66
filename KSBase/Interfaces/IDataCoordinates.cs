/*
 * Contract for alias-and-field coordinates with an emptiness check and copying to new values.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IDataCoordinates
    {
        string Alias { get; }
        string Field { get; set; }

        bool IsEmpty();

        IDataCoordinates SmartCopy(string newAlias, string newField);
    }
}
