/*
 * Contract with a single parameterless Load that returns an object.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IMemoryData
    {
        object Load();
    }
}
