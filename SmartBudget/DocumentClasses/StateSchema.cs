namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема документа состояния лицевого счета (объект DOCUMENTS_ACCSTATE): счет и дата, на которую вычисляется
    /// состояние (AccStateShow)
    /// </summary>
    public class StateSchema : DocumentSchema
    {
        public StateSchema()
            : base("DOCUMENTS_ACCSTATE")
        {
        }
    }
}
