using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, данные которого загружаются через веб-сервис (ObjectManager)
    /// </summary>
    public interface IGetable
    {
        /// <summary>
        /// Загрузка данных через веб-сервис; D результата - данные объекта для кэша
        /// </summary>
        ServerResult GetFromWebService(KSSmartService service);
    }
}
