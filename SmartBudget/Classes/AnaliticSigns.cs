/*
 * Client-side wrappers that load, save, automatically set or undo, and reset the analytic sign
 * values of documents through the web service. Each service call first obtains a service from
 * ServiceWrapper.GetService using the current connection string. If that lookup fails, its result
 * is handed back unchanged. Service-side failures are logged and their result is passed through,
 * and exceptions are turned into a failure result by ServiceWrapper.GetResultObject. RunSigns and
 * ResetSigns first confirm with the user, widening an empty selection to every document in the
 * list, and then delegate to private methods that do the actual call.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;
using System;
using System.Data;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Класс, который отвечает за работу с аналитическими признаками
    /// </summary>
    public static class AnaliticSigns
    {
        /// <summary>
        /// Загрузить значения аналитических признаков через web-сервис
        /// </summary>
        public static ServerResult LoadSigns(string code, string[] links)
        {
            // Any exception from the lookup, the call or the unpacking is logged and turned into a
            // result object, so callers get a ServerResult instead of an exception.
            try
            {
                ClientLogger.Debug("Получение списка аналитических признаков через Web-сервис");
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // A failed lookup returns the ServerGetResult itself as the method's result, so
                // the caller reads the failure through the same S and L fields as a service error.
                if (!sgr.S)
                {
                    return sgr;
                }

                ServerQueryResult resultCollection = sgr.Service.GetDocsAnaliticSigns(SmartClientSettings.ConnectionString, code, links);
                // Clearing sgr drops the local reference to the service wrapper; nothing later in
                // the method reads it.
                sgr = null;

                // On a service error D is left as received and only L is logged, so callers must
                // check S before using D.
                if (!resultCollection.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении аналитических признаков : {0}", resultCollection.L));
                }
                else
                {
                    // On success D arrives packed and is replaced in place by the unpacked
                    // DataSet, so callers read D as a DataSet. The `as Byte[]` cast yields null
                    // when D is not a byte array.
                    resultCollection.D = Misc.UnPackData<DataSet>(resultCollection.D as Byte[]);
                }
                return resultCollection;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения значений аналитических признаков через Web-сервис. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сохранить значения аналитических признаков через web-сервис
        /// </summary>
        public static ServerResult SaveSigns(string code, string[] links, string[][] checks)
        {
            // Same call pattern as LoadSigns, but the result's D is returned as the service sent
            // it, without unpacking.
            try
            {
                ClientLogger.Debug("Cохранение значения аналитических признаков через Web-сервис");
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sgr.S)
                {
                    return sgr;
                }

                // The checks jagged array is sent unchanged together with the document code and
                // links.
                ServerQueryResult resultCollection = sgr.Service.SetDocsAnaliticSigns(SmartClientSettings.ConnectionString, code, links, checks);
                if (!resultCollection.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сохранении аналитических признаков : {0}", resultCollection.L));
                }
                return resultCollection;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения значений аналитических признаков через Web-сервис. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Выполнить проставление аналитических признаков для выбранных документов
        /// </summary>
        /// <param name="links">Выбранные документы</param>
        /// <param name="undoMode">true: отменить проставленные значения, false: проставить признаки</param>
        public static ServerResult RunSigns(DocumentList docList, string[] links, bool undoMode)
        {
            // A missing list throws before any dialog is shown, because the all-documents fallback
            // below needs it.
            if (docList == null)
            {
                throw new ArgumentNullException("docList", "Не инициализирован список документов.");
            }

            // A null links array means nothing was selected, so the user is asked whether to apply
            // the signs to every document in the list.
            if (links == null)
            {
                DialogResult result = MessageBox.Show("Документы не выбраны. Проставить аналитические признаки для всех документов?", "Ошибка", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                {
                    // Null rather than a ServerResult signals a cancelled or empty run, so callers
                    // must handle null separately from a failed result.
                    return null;
                }

                // GetAllLinks returns the links as one comma-separated string, for example
                // "12,15,20", which the split turns into three elements.
                string allDocuments = docList.GetAllLinks();
                if (Misc.IsStringEmpty(allDocuments))
                {
                    MessageBox.Show("Нет документов для выбора.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }

                links = allDocuments.Split(',');
            }
            else
            {
                // An explicit selection, including an empty array, still needs confirmation before
                // anything is sent.
                DialogResult result = MessageBox.Show("Проставить аналитические признаки для выбранных документов.", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                {
                    return null;
                }
            }

            ServerResult serverResult;
            try
            {
                // undoMode only chooses the log message here; it is passed on unchanged as
                // operMode, with the same meaning.
                if (undoMode)
                {
                    ClientLogger.Debug("Откат автоматической простановки значений аналитических признаков");
                }
                else
                {
                    ClientLogger.Debug("Автоматически проставляем значения аналитических признаков");
                }
                // RunSignsByWebService catches its own exceptions, so this catch handles anything
                // raised outside that method's try block.
                serverResult = RunSignsByWebService(links, undoMode);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка автоматической простановки(отмены) аналитических признаков. ", ex);
                serverResult = ServiceWrapper.GetResultObject(null, ex);
            }

            return serverResult;
        }

        /// <summary>
        /// Выполнить автоматическое проставление (отмену) аналитических признаков через web-сервис
        /// </summary>
        private static ServerResult RunSignsByWebService(string[] links, bool operMode)
        {
            try
            {
                // operMode true means rolling back an earlier automatic setting, and false means
                // setting the values.
                if (operMode)
                {
                    ClientLogger.Debug("Откат автоматической простановки значений аналитических признаков через Web-сервис");
                }
                else
                {
                    ClientLogger.Debug("Автоматически проставляем значения аналитических признаков через Web-сервис");
                }
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sgr.S)
                {
                    return sgr;
                }

                // The links and mode are sent as given, and the result's D is returned without
                // unpacking.
                ServerQueryResult resultCollection = sgr.Service.AutoSetDocsAnaliticSigns(SmartClientSettings.ConnectionString, links, operMode);
                if (!resultCollection.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при автоматической простановке аналитических признаков : {0}", resultCollection.L));
                }
                return resultCollection;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка автоматической простановки(отмены) аналитических признаков через Web-сервис. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сбросить значения аналитических признаков
        /// </summary>
        public static ServerResult ResetSigns(DocumentList docList, string[] links)
        {
            // Same confirmation flow as RunSigns, differing only in the dialog texts and in
            // calling ResetSignsByWebService.
            if (docList == null)
            {
                throw new ArgumentNullException("docList", "Не инициализирован список документов.");
            }

            if (links == null)
            {
                DialogResult result = MessageBox.Show("Документы не выбраны. Сбросить аналитические признаки для всех документов?", "Ошибка", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                {
                    return null;
                }

                string allDocuments = docList.GetAllLinks();
                if (Misc.IsStringEmpty(allDocuments))
                {
                    MessageBox.Show("Нет документов для выбора.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }

                // Splitting on ',' gives one link per element, as in RunSigns.
                links = allDocuments.Split(',');
            }
            else
            {
                DialogResult result = MessageBox.Show("Сбросить аналитические признаки для выбранных документов?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result != DialogResult.Yes)
                {
                    return null;
                }
            }

            ServerResult serverResult;
            try
            {
                ClientLogger.Debug("Сбрасываем значения аналитических признаков");
                // The reset is sent for the whole links array in one service call.
                serverResult = ResetSignsByWebService(links);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сброса значений аналитических признаков. ", ex);
                serverResult = ServiceWrapper.GetResultObject(null, ex);
            }

            return serverResult;
        }

        /// <summary>
        /// Сбросить значения аналитических признаков
        /// </summary>
        private static ServerResult ResetSignsByWebService(string[] links)
        {
            try
            {
                ClientLogger.Debug("Сброс аналитических признаков через web-сервис");
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!sgr.S)
                {
                    return sgr;
                }

                // Only the links are sent; no document code or values are needed for a reset.
                ServerQueryResult resultCollection = sgr.Service.ResetDocsAnaliticSigns(SmartClientSettings.ConnectionString, links);
                if (!resultCollection.S)
                {
                    // The service error text is logged here, and the failed result is still
                    // returned so the caller can show it.
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сбросе аналитических признаков : {0}", resultCollection.L));
                }
                return resultCollection;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сброса значений аналитических признаков через Web-сервис. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
    }
}
