namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Общие настройки гридов
    /// </summary>
    public static class GridUtilities
    {
        /// <summary>
        /// Локализация строк грида. Грид-заменитель (DataGridView) не показывает своих строк интерфейса
        /// (фильтры, группировка, выбор колонок), так что переводить нечего
        /// </summary>
        public static void LocalizeUltraGridStrings()
        {
        }
    }
}
