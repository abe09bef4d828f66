using System;
using VALSANO.Web.SmartBudget.Interfaces;
using KSCommon.Services;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Windows.Forms;
using KSCommon;
using VALSANO.Web.SmartBudget.KSCommon;
using Infragistics.Win;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Базовый класс для типов настроек
    /// </summary>
    public abstract class DocPropertyBase : IDocumentProperty, IGetable, ILoadResult
    {
        /// <summary>
        /// Описание свойства при описании типа как массива строк
        /// </summary>
        private string[] m_pDescr;
        /// <summary>
        /// Ссылка на отображаемое значение свойства (в том числе для сохранения от дилога выбора значений)
        /// </summary>
        protected string m_propValue = "";
        /// <summary>
        /// Индикатор наличия моификаций настройки (при работе с формой выбора, после сохранения) 
        /// </summary>
        protected bool m_dataHasChanged = false;
        /// <summary>
        /// Результат загрузки данных с сервера через Web-сервис
        /// </summary>
        public ServerResult LoadResult { get; set; }
        #region IDocumentProperty интерфейс
        /// <summary>
        /// Метод загрузка данных типа при выборке через Web-сервис с клиента
        /// </summary>
        /// <returns>Результат загрузки</returns>
        public abstract ServerResult GetFromWebService(KSSmartService service);
        public abstract void ShowEditForm();
        /// <summary>
        /// Метод сброса пользовательских настроек
        /// </summary>
        /// <returns>ServerResult</returns>
        public abstract ServerResult ResetUserProperty();
        /// <summary>
        /// Метод сброся всех настроек для данного документа
        /// </summary>
        /// <returns>ServerResult</returns>
        public abstract ServerResult ResetAll();
        /// <summary>
        /// Произошло ли изменение свойства
        /// </summary>
        public bool DataChanged { get { return m_dataHasChanged; } }
        #endregion
        /// <summary>
        /// This runs the PropertyDescription setter, which calls the virtual CalcPropertyValue
        /// before the derived constructor body runs. An override must therefore rely only on
        /// PropertyDescription.
        /// </summary>
        protected DocPropertyBase(string[] propDesc)
        {
            PropertyDescription = propDesc;
        }
        /// <summary>
        /// Строковый значение свойства для отображения
        /// </summary>
        public string DisplayValue
        {
            get
            {
                // The value is recomputed on every read, so it follows changes to the descriptor
                // array.
                CalcPropertyValue();
                return m_propValue;
            }
        }
        /// <summary>
        /// Метод подсчета значения свойства для отображения
        /// </summary>
        protected abstract void CalcPropertyValue();
        #region IGetable интерфейс
        public bool IsUserProperty
        {
            get
            {
                // A non-empty item 3 marks a per-user property. The descriptor must hold at least
                // five items, because AllowResetAll also reads item 4.
                return !String.IsNullOrEmpty(PropertyDescription[3]);
            }
        }
        /// <summary>
        /// Параметр из массива настройки: разрешен ли сброс свойства
        /// </summary>
        /// <returns>true/false</returns>
        public bool AllowResetAll
        {
            get
            {
                // Reset is allowed only for the exact string "1". Null, "true" or " 1" all give
                // false.
                return "1".Equals(PropertyDescription[4]);
            }
        }        
        /// <summary>
        /// This reads the same flag as DataChanged, so the two always agree.
        /// </summary>
        public bool PropertyChanged
        {
            get
            {
                return m_dataHasChanged;
            }
        }
        public string PropertyCode
        {
            get
            {
                return PropertyDescription[1];
            }
        }
        /// <summary>
        /// Описание свойства (как массивом строк)
        /// </summary>
        public string[] PropertyDescription
        {
            get { return m_pDescr; }
            // Assigning a new descriptor recalculates the display value straight away.
            protected set 
            { 
                m_pDescr = value;
                /// Обновление значения свойства при обновлении (внесении изменений) описания
                CalcPropertyValue();
            }
        }
        #endregion
    }
}
