/*
 * Handles the command that deletes documents on the server. The comma-separated links string is
 * split into an array and passed to the document list form; when no links were passed, the user is
 * asked to select documents instead.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Удаление документов с сервера
    /// </summary>
    public class DeleteDocumentsBase
    {
        protected static Object Exec(string links, FormDocList formDocumentList)
        {
            string[] linksArray = null;

            if (!Misc.IsStringEmpty(links))
            {
                linksArray = links.Split(',');
            }
            // linksArray stays null only when Misc.IsStringEmpty rejected links; a string such as
            // "5,9" becomes ["5","9"].
            if (null == linksArray)
            {
                MessageBox.Show("Выберите документы для удаления.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            // The form carries out the deletion itself, and the method returns null on every path.
            formDocumentList.DeleteDocuments(linksArray);

            return null;
        }
    }
}
