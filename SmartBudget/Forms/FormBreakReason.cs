/*
 * Dialog that collects a reason text for the documents given by a document code and a set of
 * links. It saves the reason on the service in the background while the status bar shows progress.
 * On success it exposes the returned text through Protocol and closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win.UltraWinStatusBar;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormBreakReason : Form
    {
        private readonly string m_docCode;
        private readonly string[] m_links;
        private readonly StatusBarManager m_statusManager;

        /// <summary>
        /// Null until a save succeeds; after that it holds the string from the service result's D.
        /// </summary>
        public string Protocol { get; private set; }

        public FormBreakReason(string docCode, string[] selectedLinks)
        {
            this.InitializeComponent();
            m_docCode = docCode;
            m_links = selectedLinks;
            m_statusManager = new StatusBarManager(this.statusBar, null);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            string reason = this.reasonTextEditor.Text;
            // An empty reason is refused with a warning and nothing is sent.
            if (Misc.IsStringEmpty(reason))
            {
                MessageBox.Show("Не введена причина браковки.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The button stays disabled while a save runs, so a second click cannot start another
            // save.
            saveButton.Enabled = false;
            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Сохранение причины браковки", true, true);
            // The text is passed as the worker argument, so the worker does not touch the editor.
            Utils.StartToWork(ReasonSaveWorkHandler, ReasonSaveCompleteHandler, reason);
        }

        private void ReasonSaveWorkHandler(object sender, DoWorkEventArgs e)
        {
            e.Result = BreakReasons.SaveReasonToServer(m_docCode, m_links, e.Argument as string);
        }

        private void ReasonSaveCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            ServerResult res = (ServerResult)e.Result;
            // Progress is hidden before any message appears, on success and on failure.
            m_statusManager.ShowProgress = false;
            // On a failed save the message is shown, the form stays open for another try and
            // Protocol stays null.
            if (CommonUtils.ShowErrMsg(res, "Ошибка забраковки документов. "))
            {
                saveButton.Enabled = true;
                return;
            }
            this.Protocol = (res as ServerQueryResult).D as string;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
