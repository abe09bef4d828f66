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
    /// <span class="code-SummaryComment"><summary></span>
    /// Базовый класс для типов настроек
    /// <span class="code-SummaryComment"></summary></span>
    public abstract class DocPropertyBase : IDocumentProperty, IGetable, ILoadResult
    {
        /// <span class="code-SummaryComment"><summary></span>
        /// Описание свойства при описании типа как массива строк
        /// <span class="code-SummaryComment"></summary></span>
        private string[] m_pDescr;
        /// <span class="code-SummaryComment"><summary></span>
        /// Ссылка на отображаемое значение свойства (в том числе для сохранения от дилога выбора значений)
        /// <span class="code-SummaryComment"></summary></span>
        protected string m_propValue = "";
        /// <span class="code-SummaryComment"><summary></span>
        /// Индикатор наличия моификаций настройки (при работе с формой выбора, после сохранения) 
        /// <span class="code-SummaryComment"></summary></span>
        protected bool m_dataHasChanged = false;
        /// <span class="code-SummaryComment"><summary></span>
        /// Результат загрузки данных с сервера через Web-сервис
        /// <span class="code-SummaryComment"></summary></span>
        public ServerResult LoadResult { get; set; }
        #region IDocumentProperty интерфейс
        /// <span class="code-SummaryComment"><summary></span>
        /// Метод загрузка данных типа при выборке через Web-сервис с клиента
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><returns>Результат загрузки</returns></span>
        public abstract ServerResult GetFromWebService(KSSmartService service);
        public abstract void ShowEditForm();
        /// <span class="code-SummaryComment"><summary></span>
        /// Метод сброса пользовательских настроек
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><returns>ServerResult</returns></span>
        public abstract ServerResult ResetUserProperty();
        /// <span class="code-SummaryComment"><summary></span>
        /// Метод сброся всех настроек для данного документа
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><returns>ServerResult</returns></span>
        public abstract ServerResult ResetAll();
        /// <span class="code-SummaryComment"><summary></span>
        /// Произошло ли изменение свойства
        /// <span class="code-SummaryComment"></summary></span>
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
        /// <span class="code-SummaryComment"><summary></span>
        /// Строковый значение свойства для отображения
        /// <span class="code-SummaryComment"></summary></span>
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
        /// <span class="code-SummaryComment"><summary></span>
        /// Метод подсчета значения свойства для отображения
        /// <span class="code-SummaryComment"></summary></span>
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
        /// <span class="code-SummaryComment"><summary></span>
        /// Параметр из массива настройки: разрешен ли сброс свойства
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><returns>true/false</returns></span>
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
        /// <span class="code-SummaryComment"><summary></span>
        /// Описание свойства (как массивом строк)
        /// <span class="code-SummaryComment"></summary></span>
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
