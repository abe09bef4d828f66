 namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Результат исполнения операции
    /// </summary>
    public enum OperationResult
    {
        /// <summary>
        /// Не определено
        /// </summary>
        None,
        /// <summary>
        /// Операция отменена
        /// </summary>
        Canceled,
        /// <summary>
        /// Операция провалилась
        /// </summary>
        Error,
        /// <summary>
        /// Операция завершена успешно
        /// </summary>
        Success,
        /// <summary>
        /// Сохранение не выполнено
        /// </summary>
        SaveFailed
    }
}
