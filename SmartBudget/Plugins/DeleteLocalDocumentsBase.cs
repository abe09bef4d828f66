/*
 * Deletes locally stored documents chosen in a document list. The links string is split on commas,
 * and DocumentList.DeleteLocalDocuments reports through out parameters whether anything was
 * removed. The list is refreshed only when something was.
 */
using System;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;

using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase.Properties;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Удаление локальных документов
    /// </summary>
    public class DeleteLocalDocumentsBase
    {
        protected static Object Exec(string links, DocumentList docList)
        {
            string[] linksArray = null;

            if (!Misc.IsStringEmpty(links))
            {
                linksArray = links.Split(',');
            }

            if (linksArray == null)
            {
                MessageBox.Show("Выберите документы для удаления.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            string[] deletedDocLinks;
            bool deleted;

            docList.DeleteLocalDocuments(linksArray, out deletedDocLinks, out deleted);
            // The deleted flag alone decides the outcome: false shows the "nothing to delete"
            // notice, and true starts an asynchronous refresh.
            if (!deleted)
            {
                MessageBox.Show("Нет локальных документов для удаления.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // The refresh runs only after an actual deletion, so a selection with no local
                // documents leaves the list as it was.
                docList.RefreshAsync(false);
            }

            return null;
        }
    }
}
