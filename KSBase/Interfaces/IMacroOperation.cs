/*
 * Contract for an operation run on a coordinate, validation flag and value.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IMacroOperation
    {
        bool Execute(IDataCoordinates coord, bool validate, object value);
    }
}
