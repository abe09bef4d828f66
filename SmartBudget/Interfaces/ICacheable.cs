using System;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Объект, данные которого ObjectManager хранит в локальном кэше
    /// </summary>
    public interface ICacheable
    {
        /// <summary>Флаг кэшируемости объекта</summary>
        bool IsCacheable { get; }

        /// <summary>Принудительно загружать с сервера, а не из кэша</summary>
        bool IsDownloadForced { get; }

        /// <summary>Типы сериализуемых данных</summary>
        Type[] GetSerializeTypes();

        /// <summary>Id, под которым данные хранятся в кэше</summary>
        string GetSaveId();

        /// <summary>Восстановление объекта из данных кэша; null - данные не подошли</summary>
        object LoadCached(object data);
    }
}
