using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Свойство настроек документа: загрузка, редактирование в своей форме, сброс значения пользователя или всех
    /// </summary>
    public interface IDocumentProperty
    {
        ServerResult GetFromWebService(KSSmartService service);

        void ShowEditForm();

        ServerResult ResetUserProperty();

        ServerResult ResetAll();

        bool DataChanged { get; }

        string DisplayValue { get; }

        bool IsUserProperty { get; }

        bool AllowResetAll { get; }

        string PropertyCode { get; }

        string[] PropertyDescription { get; }
    }
}
