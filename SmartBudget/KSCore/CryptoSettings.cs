/*
 * Fetches signature settings from the web service and returns them wrapped in a ServerResult. The
 * service sends one string with three parts separated by '$', which GetCryptoSettings splits into
 * a certificate id, a provider code and a filter value. The private constructor leaves this method
 * as the only way to create an instance. Failures come back as unsuccessful results rather than
 * exceptions.
 */
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSCore
{
    /// <summary>
    /// Настройки подписи
    /// </summary>
    public class CryptoSettings
    {
        /// <summary>
        /// Провайдер крипто настроек
        /// </summary>
        private short m_provider;

        /// <summary>
        /// Идентификатор сертификата
        /// </summary>
        public string CertID { get; set; }
            
        /// <summary>
        /// Информация о сертификате
        /// </summary>
        public string FilterValue { get; set; }

        /// <summary>
        /// Имя провайдера книптографии
        /// </summary>
        public short Provider { get { return m_provider; }}

        /// <summary>
        /// Конструктор
        /// </summary>
        private CryptoSettings()
        {
        }

        /// <summary>
        /// Получение крипто-настроек
        /// </summary>
        /// <returns></returns>
        public static ServerResult GetCryptoSettings()
        {
            ClientLogger.Debug("Получаем крипто-настройки");

            try
            {
                // The global:: prefix is needed because KSCommon here would otherwise resolve to
                // the VALSANO.Web.SmartBudget.KSCommon namespace.
                var serviceResult = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                
                if (!serviceResult.S)
                    return serviceResult;

                var result = serviceResult.Service.GetCryptoSettings(SmartClientSettings.ConnectionString);

                if (!result.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении крипто-настроек : {0}", result.L));
                    return result;
                }

                var info = result.D as string;

                if (Misc.IsStringEmpty(info))
                {
                    ClientLogger.Error(string.Format("Получена пустая строка с крипто-настройками [{0}]", info));

                    // The service result object is reused to report an empty settings string as a
                    // failure with a user message.
                    serviceResult.S = false;
                    serviceResult.U = "Получена пустая строка с крипто-настройками.";

                    return serviceResult;
                }

                // For example, "A$3$B" gives CertID A, provider 3 and FilterValue B. Fewer than
                // three parts throw IndexOutOfRangeException, which the catch turns into an error
                // result.
                var infoArray = info.Split(new[] { '$' });

                var settings = new CryptoSettings
                {
                    CertID = infoArray[0],
                    FilterValue = infoArray[2]
                };

                // A provider part that does not parse as a short leaves Provider at 0, since
                // TryParse's return value is ignored.
                short.TryParse(infoArray[1], out settings.m_provider);

                return global::KSCommon.Services.ServiceWrapper.GetResultObject(settings, true);
            }
            catch(System.Exception ex)
            {
                ClientLogger.Error("Ошибка при получении крипто настроек. ", ex);

                return global::KSCommon.Services.ServiceWrapper.GetResultObject(null, ex);
            }
        }
    }
}
