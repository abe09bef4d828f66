/*
 * Runs server-side maintenance operations behind a modal wait dialog, then shows any returned
 * primary records in a tree window. ExecOpers passes its three flags to Utils.StartToWork along
 * with the work and completion handlers, then blocks in ShowDialog. The work handler calls the
 * service's MakeWork. The completion handler closes the dialog and unpacks the reply into
 * m_result, which ExecOpers reads once the dialog returns. The static m_form also marks a run in
 * progress. RemovePrimaries is a separate synchronous call that deletes primary files by path.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Административные функции
    /// </summary>
    public static class Administrative
    {
        /// <summary>
        /// форма-сообщение
        /// </summary>
        private static FormMessage m_form;

        /// <summary>
        /// Результат - плохие первички
        /// </summary>
        private static DataSet m_result;

        /// <summary>
        /// Операции
        /// </summary>
        public static void ExecOpers(bool clearCache, bool clearTemp, bool checkPrim)
        {
            // A dialog that is still open means a run is in progress. The completion handler
            // resets m_form to null, which allows the next call.
            if (m_form != null)
                return;

            DoWorkEventHandler workHandler = WebServiceWorkHandler;
            RunWorkerCompletedEventHandler completeHandler = WebServiceCompleteHandler;

            // The array order matters: the work handler reads it back from e.Argument as
            // clearCache, clearTemp, checkPrim.
            Utils.StartToWork(workHandler, completeHandler, new[] { clearCache, clearTemp, checkPrim });

            m_form = new FormMessage("Внимание", "Выполнение операций");

            // ShowDialog blocks until the completion handler hides and closes this form.
            m_form.ShowDialog();

            // m_result holds this run's data: null if the server returned none this time.
            if (checkPrim && m_result != null)
            {
                var formPrimary = new FormPrimaryTree(m_result);

                formPrimary.ShowDialog();
            }
        }

        /// <summary>
        /// Обработчик начала попытки доступа к веб-сервису
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void WebServiceWorkHandler(object sender, DoWorkEventArgs e)
        {
            // Any exception is logged and e.Result stays null, as it also does when the service
            // cannot be obtained.
            try
            {
                var args = (bool[])e.Argument;

                var result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

                if (!result.S)
                    return;

                e.Result = result.Service.MakeWork(SmartClientSettings.ConnectionString, args[0], args[1], args[2]);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка обработки на веб-сервисе. ", ex);
            }
        }

        /// <summary>
        /// Обработчик окончания работы с веб-сервисом
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void WebServiceCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_form == null)
                return;

            m_form.Visible = false;
            m_form.Close();

            m_form = null;

            var result = e.Result as ServerResult;

            // When CommonUtils.ShowErrMsg reports a failed result, m_result is cleared so
            // ExecOpers skips the tree window.
            if (CommonUtils.ShowErrMsg(result, "Ошибка выполнения операций. "))
            {
                m_result = null;
                return;
            }
            
            var queryResult = (ServerQueryResult) result;
            // The payload D is taken as a packed byte array and unpacked into a DataSet; a null
            // payload leaves m_result null.
            m_result = queryResult.D != null ? Misc.UnPackData<DataSet>(queryResult.D as byte[]) : null;
        }

        /// <summary>
        /// Удаление первичных файлов по переданному пути
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public static bool RemovePrimaries(string[] paths)
        {
            var result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

            if (!result.S)
                return false;

            // The path array goes to the service as one serialized, compressed payload. A failed
            // reply logs the server's message from L and returns false.
            var data = Misc.SerializeAndCompress(paths);

            var res = result.Service.RemovePrimaryFiles(SmartClientSettings.ConnectionString, data);

            if (!res.S)
            {
                ClientLogger.Error(string.Format("Ошибка удаления первичных файлов. {0}", res.L));
                return false;
            }

            return true;
        }
    }
}
