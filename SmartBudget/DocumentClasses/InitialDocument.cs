using System;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Графический образ документов списка (схема образа, например DOCUMENTS_X401002_SHOW): значения документов links,
    /// которые сервер отдает в режиме образа (GDcVls с их линками), - один документ для формы
    /// </summary>
    public class InitialDocument : Document
    {
        private readonly string[] m_links;

        public InitialDocument(DocumentSchema schema, DocumentList docList, string[] links)
            : base(schema, links[0], docList)
        {
            m_links = links;
        }

        public override ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult result = service.GetDocumentValues(SmartClientSettings.ConnectionString, Schema.ObjectCode, Link, true, m_links);
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения образа документов [{0}, {1}] на сервисе. {2}", Schema.ObjectCode, String.Join(",", m_links), result.L));
                return result;
            }
            return StoreLoaded(result);
        }
    }
}
