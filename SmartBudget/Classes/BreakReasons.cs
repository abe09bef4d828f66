/*
 * Lets the user view, enter and store rejection reasons for selected documents. Show and SetReason
 * both start with CheckLinks, which takes the comma-separated link string and demands at least one
 * link with no negative links and no local documents. Show fetches the rejection protocol from the
 * service and displays it in FormPrint. SetReason opens FormBreakReason for input and then shows
 * the protocol it returns. SaveReasonToServer sends one reason for the given links and unpacks the
 * string the service returns.
 */
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using System;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Classes
{
    public static class BreakReasons
    {
        /// <summary>
        /// Проверка наличия выбранных документов и отсутствия среди них локальных документов.
        /// </summary>
        /// <returns>true, если документы выбраны и все сохранены на сервере</returns>
        private static bool CheckLinks(IDocumentSchema schema, string selectedLinks)
        {
            string[] selectedList = null;
            const char separator = ',';
            // A null or empty string leaves selectedList null, so the next check covers both
            // "nothing selected" cases.
            if (!Misc.IsStringEmpty(selectedLinks))
            {
                selectedList = selectedLinks.Split(separator);
            }

            if (selectedList == null || selectedList.Length == 0)
            {
                MessageBox.Show(@"Выберите документы.", @"Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // Links rejected here are negative link values or documents the schema reports as
            // local; the user is told to save them to the server first.
            if (Utils.HasNegativeLinks(selectedList) || CommonUtils.HasLocalDocuments(schema, selectedList))
            {
                MessageBox.Show(@"Предварительно сохраните локальные документы на сервер.", @"Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        public static void Show(IDocumentSchema schema, string selectedLinks)
        {
            if (!CheckLinks(schema, selectedLinks))
            {
                return;
            }

            ClientLogger.Debug("Получаем причины браковки с сервера.");
            {
                try
                {
                    // The string was already checked by CheckLinks, so it is non-empty here.
                    string[] selectedList = selectedLinks.Split(',');
                    ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                    if (!sgr.S)
                    {
                        return;
                    }

                    // The service receives the schema's object code and the split links, and
                    // returns the protocol text in D.
                    ServerQueryResult sqr = sgr.Service.GetBreakReason(SmartClientSettings.ConnectionString, schema.ObjectCode, selectedList);
                    if (!sqr.S)
                    {
                        ClientLogger.Error(string.Format("Ошибка на сервисе при получении причин браковки: {0}", sqr.L));
                        return;
                    }

                    // D is unpacked as a string and shown modally in FormPrint, called with true
                    // as its second argument, under the title "Протокол браковки".
                    var fp = new FormPrint(Misc.UnPackData<string>(sqr.D as byte[]), true) { Text = "Протокол браковки" };
                    fp.ShowDialog();
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(@"Ошибка получения причин браковки с сервера. ", ex);
                }
            }
        }

        /// <summary>
        /// Сохранить причины браковки на сервере
        /// </summary>
        public static ServerResult SaveReasonToServer(string docCode, string[] selectedLinks, string reason)
        {
            ClientLogger.Debug("Сохраняем причины браковки на сервер.");
            try
            {
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sgr.S)
                {
                    return sgr;
                }

                ServerQueryResult sqr = sgr.Service.SetBreakReason(SmartClientSettings.ConnectionString, selectedLinks, reason);
                // On success D is replaced in place by the unpacked string, so callers read it as
                // text.
                if (sqr.S)
                {
                    sqr.D = Misc.UnPackData<string>(sqr.D as byte[]);
                }
                else
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сохранения причин браковки: {0}", sqr.L));
                }
                return sqr;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения причин браковки на сервер. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Форма для ввода причины
        /// </summary>
        public static bool SetReason(IDocumentSchema schema, string selectedLinks)
        {
            if (!CheckLinks(schema, selectedLinks))
            {
                return false;
            }

            string docCode = schema.ObjectCode;

            const char separator = ',';

            string[] selectedList = selectedLinks.Split(separator);
            // FormBreakReason takes the document code and the split links; any result other than
            // OK stops here and returns false.
            var formBreakReasons = new FormBreakReason(docCode, selectedList);
            if (formBreakReasons.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            // The protocol is read from the form after it closes with OK, and true tells the
            // caller that a reason was entered.
            var formProtocol = new FormPrint(formBreakReasons.Protocol) { Text = "Протокол браковки" };
            formProtocol.ShowDialog();

            return true;
        }
    }
}
