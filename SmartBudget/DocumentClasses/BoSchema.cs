namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема документа исполнения бюджетных обязательств (объект DOCUMENTS_EXEC_BO): дата, на которую вычисляется
    /// исполнение (AccStateBOEx)
    /// </summary>
    public class BoSchema : DocumentSchema
    {
        public BoSchema()
            : base("DOCUMENTS_EXEC_BO")
        {
        }
    }
}
