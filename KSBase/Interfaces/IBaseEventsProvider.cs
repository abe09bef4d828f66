/*
 * Extends IBaseEvents with one bool-returning method per event, taking the same coordinate and
 * value arguments.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// хелпер для провайдинга событий IBaseEvents
    /// </summary>
    public interface IBaseEventsProvider : IBaseEvents
    {
        bool OnCallDictionary(IDataCoordinates coord, object value);
        bool OnValidate(IDataCoordinates coord, object value);
        bool OnChanged(IDataCoordinates coord, object value);
    }
}
