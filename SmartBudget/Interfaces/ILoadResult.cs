using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, хранящий результат своей загрузки
    /// </summary>
    public interface ILoadResult
    {
        ServerResult LoadResult { get; set; }
    }
}
