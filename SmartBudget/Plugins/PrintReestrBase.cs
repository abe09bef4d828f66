/*
 * Opens the print form for the selected documents. The links are split on commas and filtered by
 * Utils.FilterNegativeLinks; if none remain, the user is told to save the documents to the server
 * first. When CommonUtils.HasLocalDocuments still finds local documents among the links, the user
 * must confirm that those will not be printed before FormPrint opens modelessly.
 */
using System;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;

using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class PrintReestrBase
    {
        protected static Object Exec(string tmpLinks, DocumentSchema schema)
        {
            string[] links = null;

            // Only null is rejected here, with no Misc.IsStringEmpty check. An empty string
            // therefore splits to [""] and is left for FilterNegativeLinks to deal with.
            if (null != tmpLinks)
            {
                links = tmpLinks.Split(',');
            }
            if (null == links)
            {
                MessageBox.Show("Выберите документы для печати.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            links = Utils.FilterNegativeLinks(links);
            if (null == links || 0 == links.Length)
            {
                MessageBox.Show("Предварительно сохраните документы на сервер.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            bool has_local_docs = CommonUtils.HasLocalDocuments(schema, links);

            if (has_local_docs)
            {
                // Any answer other than Yes cancels printing entirely. Yes prints with the same
                // links, since the local ones are not removed here.
                if (MessageBox.Show("Документы не сохраненные на сервер напечатаны не будут.\r\nПродолжить?",
                    "Внимание", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return null;
                }
            }

            FormPrint frm = new FormPrint(links);
            {
                frm.Show();
            }

            return null;
        }
    }
}
