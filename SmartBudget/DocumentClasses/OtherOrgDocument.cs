using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ другой организации из списка (локальный, загруженный или введенный на клиенте), который переносится
    /// на сервер (FormTransferDocumets)
    /// </summary>
    public class OtherOrgDocument : Document
    {
        public OtherOrgDocument(IDocumentSchema schema, string id, DocumentList docList)
            : base(schema, id, docList)
        {
        }
    }
}
