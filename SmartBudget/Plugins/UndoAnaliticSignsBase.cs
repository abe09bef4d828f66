/*
 * Undoes the last analytic sign on the selected documents by calling AnaliticSigns.RunSigns with
 * true as its last argument; the same call applies signs when given false. The comma-separated
 * selection must be non-empty and pass Utils.HasNegativeLinks before the server is called. On
 * success the user is informed and the list is reloaded from the server. An error result is
 * reported through CommonUtils.ShowErrMsg and ends the command.
 */
using System;

using VALSANO.Web.SmartBudget.Classes;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;

using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.DocumentClasses;
using KSCommon.Interaction;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class UndoAnaliticSignsBase
    {
        protected static Object Exec(string selectedLinks, FormDocList form, DocumentList docList)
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

            // Отмена последних аналитических признаков
            ServerResult result = AnaliticSigns.RunSigns(docList, links, true);

            // Returning here on error leaves the list untouched, so it is reloaded only after the
            // undo has succeeded.
            if (CommonUtils.ShowErrMsg(result, "Ошибка отмены последнего аналитического признака. ")) return null;

            MessageBox.Show("Последний аналитический признак успешно отменен.", "Внимание",
                MessageBoxButtons.OK, MessageBoxIcon.Information); ;

            // Обновить список документов
            form.LoadDocumentListFromServer();

            return null;
        }
    }
}
