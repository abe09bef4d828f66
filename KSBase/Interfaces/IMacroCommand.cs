/*
 * Contract for a command run on a coordinate, validation flag and value, raising StatusCalculated.
 */
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IMacroCommand
    {
        event ColumnHandler StatusCalculated;
        bool Execute(IDataCoordinates coord, bool validate, object value);
    }
}
