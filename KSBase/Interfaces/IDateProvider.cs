using System;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Поставщик даты
    /// </summary>
    public interface IDateProvider
    {
        /// <summary>
        /// Supplies the date to use instead of reading the clock directly.
        /// </summary>
        DateTime GetDate();
    }
}
