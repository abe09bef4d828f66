/*
 * Resets analytic signs on the selected documents through AnaliticSigns.ResetSigns and reloads the
 * document list from the server on success. Nothing is sent when the selection is empty, or when
 * Utils.HasNegativeLinks finds a link in it, because those documents have to be saved to the
 * server first. A failed ServerResult is passed to CommonUtils.ShowErrMsg and stops the command
 * before the success message and the reload.
 */
using System;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.DocumentClasses;
using KSCommon.Interaction;
using KSCommon.Services;


namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Сброс аналитических признаков
    /// </summary>
    public class ResetAnaliticSignsBase
    {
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

            // Сброс аналитических признаков
            ServerResult result = AnaliticSigns.ResetSigns(docList, links);

            // When ShowErrMsg returns true the command ends here, so the list is reloaded only
            // after a successful reset.
            if (CommonUtils.ShowErrMsg(result, "Ошибка сброса аналитических признаков. ")) return null;

            MessageBox.Show("Аналитические признаки сброшены успешно.", "Внимание",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            // Обновить список документов
            formDocList.LoadDocumentListFromServer();

            return null;
        }
    }
}
