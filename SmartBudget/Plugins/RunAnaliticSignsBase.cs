/*
 * Applies analytic signs to the selected documents by calling AnaliticSigns.RunSigns with false as
 * its last argument, then confirms and reloads the list from the server. The links come from
 * splitting the comma-separated selection. An empty selection, or any link flagged by
 * Utils.HasNegativeLinks, ends the command with a notice before any server call is made.
 */
using System;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.DocumentClasses;
using KSCommon.Interaction;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Проставление аналитических признаков
    /// </summary>
    public class RunAnaliticSignsBase
    {
        /// <summary>
        /// Confirms success before the reload, which brings the cleared signs into the list.
        /// </summary>
        protected static Object Exec(string selectedLinks, FormDocList formDocList, DocumentList docList)
        {
            string[] links = null;

            if (!Misc.IsStringEmpty(selectedLinks))
            {
                links = selectedLinks.Split(',');
            }
            if (null == links)
            {
                MessageBox.Show("Выберите документы.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            if (Utils.HasNegativeLinks(links))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // Проставление аналитических признаков
            ServerResult result = AnaliticSigns.RunSigns(docList, links, false);

            // An error result ends the command here, so only a successful run reaches the
            // confirmation and the reload that shows the newly set signs.
            if (CommonUtils.ShowErrMsg(result, "Ошибка простановки аналитических признаков. ")) return null;

            MessageBox.Show("Аналитические признаки успешно проставлены.", "Внимание",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            // Обновить список документов
            formDocList.LoadDocumentListFromServer();

            return null;
        }
    }
}
