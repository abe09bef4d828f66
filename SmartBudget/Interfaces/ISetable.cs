using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, данные которого сохраняются через веб-сервис
    /// </summary>
    public interface ISetable
    {
        ServerResult SaveToWebService();
    }
}
