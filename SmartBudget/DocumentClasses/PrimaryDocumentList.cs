/*
 * A document list built from a schema and links that only changes the base save identifier.
 */
using VALSANO.Web.SmartBudget.Entities;
using VALSANO.Web.SmartBudget.Interfaces;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    class PrimaryDocumentList : DocumentList, IPrimaryDocumentList
    {
        public PrimaryDocumentList(IDocumentSchema schema, string[] links)
            : base(schema, links)
        { }

        public override string GetSaveId()
        {
            // For ObjectCode "X" and Link "L" this yields "X#L_primlist".
            return string.Format("{0}#{1}_primlist", Schema.ObjectCode, Link);
        }
    }
}
