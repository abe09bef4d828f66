using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема первичных документов (прикрепленных файлов) документов объекта ParentCode
    /// </summary>
    public class PrimaryDocumentSchema : DocumentSchema
    {
        private const string PRIMARY_CODE = "DOCUMENTS_PRIMARY";
        private const string PRIMARY_TRADE_CODE = "DOCUMENTS_PRIMARY_TRADE";

        public PrimaryDocumentSchema() : base(PRIMARY_CODE)
        {
        }

        /// <summary>Код объекта документов, к которым прикреплены первичные</summary>
        public string ParentCode { get; set; }

        public override string ObjectCode
        {
            get { return ParentCode.IsTrade() ? PRIMARY_TRADE_CODE : PRIMARY_CODE; }
        }
    }
}
