/*
 * Shows the electronic signatures a service holds for a set of document links and lets the user
 * add or remove them. Every service call runs on a background worker kept in m_currentWorker.
 * Loading fills m_signInfoDataSet: its first table feeds the grid, and its second table lists the
 * rows to sign or unsign. Signing chains two workers, crypto settings first and then signature
 * calculation plus SetSignatures, using a CryptoApi created on each click of the sign button.
 * After a successful sign or delete the form shows the service's report, updates HasSigned and
 * reloads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Globalization;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;

using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSCore;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

using VALSANO.Web.SmartBudget.Classes;


namespace VALSANO.Web.SmartBudget.Forms
{
	public partial class FormCrypto : BoundsStorableForm
    {
        /// <summary>
        /// Name of the document-link column. It is read from every row of the second table when
        /// signing or deleting, and it is hidden in the grid when the first table has it.
        /// </summary>
        private const string LINK_COLUMN = "link";
        /// <summary>
        /// Set to true after a successful signing and to false after a successful deletion, so it
        /// reflects the last completed operation in this form, not the server state at opening.
        /// </summary>
        public bool HasSigned { get; private set; }

        /// <summary>
        /// Holds the one worker currently running, or null. Each completion handler clears it, and
        /// FormCrypto_FormClosing uses it to request cancellation.
        /// </summary>
        private BackgroundWorker m_currentWorker;

        /// <summary>
        /// Overwritten from the service's IsUseSigning answer on each load. If that query fails,
        /// the previous value (initially true) stays.
        /// </summary>
        private bool m_isUseSigning = true;                // Признак разрешения подписывания.
        /// <summary>
        /// Cleared on load when any link is refused by CommonUtils.IsAllowServerModify. Nothing in
        /// this form sets it back to true.
        /// </summary>
        private bool m_isAllowModify = true;               // Признак разрешения подписания.
        /// <summary>
        /// Holds the refusal text for the first refused link, shown in the warning after loading.
        /// </summary>
        private string m_message = "";

        private readonly string[] m_links;                 // Линки подписываемых документов на сервисе
        /// <summary>
        /// Only given by the second constructor. In primary mode, row i of the second table is
        /// paired with entry i here.
        /// </summary>
        private readonly string[][] m_primaryPaths;        // Пути к первичникам внутри архива
        private readonly string m_documentCode;            // Код документа к которому привязан подписываемый документ
        /// <summary>
        /// Replaced on every load. Tables[0] is displayed; Tables[1] drives signing, deletion and
        /// the progress text, and must have the LINK_COLUMN column (and "text" when not in primary
        /// mode).
        /// </summary>
        private DataSet m_signInfoDataSet;                 // Информация об подписи
        private readonly StatusBarManager m_statusmanager; // Прогрессбар
        /// <summary>
        /// Created fresh on each click of the sign button. Both the certificate selection and the
        /// signing worker use that instance.
        /// </summary>
        private CryptoApi m_signer;                        // Подписыватель документов
        /// <summary>
        /// True when m_documentCode equals DOCUMENT_MODE_PRIMARY_IMAGE, ignoring case. It selects
        /// file-based signing of primary documents instead of signing the "text" column.
        /// </summary>
        private bool m_isPrimary;                          // Признак первичного документа

        /// <summary>
        /// Used for ordinary documents. m_primaryPaths stays null, so the primary-mode signing
        /// branch is not usable with this constructor.
        /// </summary>
        public FormCrypto(string[] links, string documentCode)
        {
            InitializeComponent();

            m_links = links;
            m_documentCode = documentCode;

            m_statusmanager = new StatusBarManager(statusBar, null);
            // Restores the saved window bounds. SaveBounds in FormCrypto_FormClosing is its
            // counterpart.
            LoadBounds();
        }

        /// <summary>
        /// Used for primary documents. The argument order differs from the other constructor:
        /// document code first, then links, then per-document archive paths.
        /// </summary>
        public FormCrypto(string documentCode, string[] links, string[][] primaryPaths)
        {
            InitializeComponent();

            m_links = links;
            m_primaryPaths = primaryPaths;
            m_documentCode = documentCode;

            m_statusmanager = new StatusBarManager(statusBar, null);
            LoadBounds();
        }

        private void FormCrypto_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug(string.Format("Версия dll подписывания: {0}", CryptoApi.GetVersion()));
            
            // Decided here rather than in the constructors, so both constructors share it before
            // the first load.
            m_isPrimary = "DOCUMENT_MODE_PRIMARY_IMAGE".Equals(m_documentCode, StringComparison.InvariantCultureIgnoreCase);
            LoadSignInfo();
        }

        private void LoadSignInfo()
        {
            // The progress bar is started after the worker is created. The completion handler
            // turns it off again whatever the outcome.
            m_currentWorker = Utils.StartToWork(bwGetSignInfo_DoWork, bwGetSignInfo_RunWorkerCompleted);
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Получение информации об ЭЦП", false);
        }

        private void bwGetSignInfo_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared first so nothing from an earlier load survives a failed one.
            m_signInfoDataSet = null;
            try
            {
                var serviceResulGetService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!serviceResulGetService.S)
                {
                    // The failed service result becomes the worker result, so the completion
                    // handler reports it and closes the form.
                    e.Result = serviceResulGetService;
                    return;
                }

                ServerQueryResult serviceResultAllow = serviceResulGetService.Service.IsUseSigning(SmartClientSettings.ConnectionString);
                if (serviceResultAllow.S)
                {
                    m_isUseSigning = (bool) serviceResultAllow.D;
                }
                
                ServerQueryResult qr = serviceResulGetService.Service.GetSignatures(SmartClientSettings.ConnectionString, m_documentCode, m_links);
                serviceResulGetService = null;

                // Stored before checking S so that a service error also reaches
                // CommonUtils.ShowErrMsg in the completion handler.
                e.Result = qr;
                if (!qr.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении информации об ЭЦП. {0}", qr.L));
                    return;
                }
                
                m_signInfoDataSet = Misc.UnPackData<DataSet>(qr.D as byte[]);

                // Each link is checked on the worker thread. The first refusal records its message
                // and stops the loop, so later links are not checked.
                foreach (string link in m_links)
                {
                    string message;
                    if (!CommonUtils.IsAllowServerModify(m_documentCode, link, out message))
                    {
                        ClientLogger.Error(string.Format("Попытка подписания документа запрещенного к подписыванию. {0}. [{1},{2}]",message,m_documentCode,link));
                        m_isAllowModify = false;
                        m_message = message;
                        break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Не удалось получить информацию об имеющихся ЭЦП. ", ex);
                // Exceptions are turned into a failed result object, so the completion handler
                // shows the error and closes the form instead of seeing e.Error.
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
            finally
            {
                // A worker whose form closed meanwhile reports Cancelled, so its completion handler
                // leaves the form alone.
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }

        private void bwGetSignInfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;
            if (e.Cancelled)
            {
                return;
            }

            var sr = e.Result as ServerResult;
            // On any error the form closes, because without m_signInfoDataSet there is nothing to
            // show or sign.
            if (CommonUtils.ShowErrMsg(sr, "Произошла ошибка при получении данных об имеющихся ЭЦП. "))
            {
                Close();
                return;
            }

            ultraGrid.DataSource = m_signInfoDataSet.Tables[0];
            InitGrid(m_signInfoDataSet.Tables[0]);
            // Signing requires both the service-wide switch and permission for every link. The
            // delete button is not affected here.
            ubSign.Enabled = m_isUseSigning && m_isAllowModify;

            if (!m_isAllowModify)
            {
                MessageBox.Show(string.Format("Попытка подписания документа(ов) запрещенного(ых) к подписыванию. {0}", m_message),
                        "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Hides the link column when present and gives every DateTime column the current culture's
        /// short date and short time patterns joined by a space. For example, ru-RU patterns
        /// "dd.MM.yyyy" and "H:mm" give "dd.MM.yyyy H:mm".
        /// </summary>
        private void InitGrid(DataTable table)
        {
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINK_COLUMN) != -1)
            {
                ultraGrid.DisplayLayout.Bands[0].Columns[LINK_COLUMN].Hidden = true;
            }
            
            string rusDateFormat = string.Format("{0} {1}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, 
                CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            
            foreach (DataColumn dataColumn in table.Columns)
            {
                // Compares type names case-insensitively ("System.DateTime"), so only columns
                // typed exactly DateTime get the format.
                if (dataColumn.DataType.ToString().Equals(typeof (DateTime).ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    ultraGrid.DisplayLayout.Bands[0].Columns[dataColumn.ColumnName].Format = rusDateFormat;
                }
            }

        }

        private void bwSign_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A failing result is placed in e.Result up front, so every early return below
                // reports S=false with the message set in E.
                var result = new SignDocumentResult { S = false};

                var cryptoSettings = e.Argument as CryptoSettings;
                e.Result = result;

                // An empty CertID can arrive when the certificate selection in
                // bwGetSettings_RunWorkerCompleted returned nothing; it ends here with an error.
                if (cryptoSettings == null || Misc.IsStringEmpty(cryptoSettings.CertID))
                {
                    ClientLogger.Error("Не задан идентификатор ключа.");
                    result.E = "Не задан идентификатор ключа.";
                    return;
                }

                // Both arrays have one slot per row of the second table, and slot i always
                // corresponds to row i.
                int countChecked = m_signInfoDataSet.Tables[1].Rows.Count;
                ClientLogger.Debug(string.Format("Число подписываемых документов {0} = {1}",m_signInfoDataSet.Tables[0].Rows.Count, countChecked));

                string[] links = new string[countChecked];
                string[] signs = new string[countChecked];

                if (m_isPrimary)
                {
                    for (int i = 0; i < m_signInfoDataSet.Tables[1].Rows.Count; i++)
                    {
                        links[i] = m_signInfoDataSet.Tables[1].Rows[i][LINK_COLUMN].ToString();
                        // The primary document is fetched from the service as a local file. On
                        // success its path is in D of the returned ServerQueryResult.
                        ServerResult loadPrimaryDocumentResult = PrimaryManager.LoadPrimaryDocument(m_primaryPaths[i]);
                        if (!loadPrimaryDocumentResult.S)
                        {
                            ClientLogger.Error(string.Format("Ошибка загрузки первичного документа {0} с сервиса. ", m_primaryPaths[i]));
                            result.E = loadPrimaryDocumentResult.U;
                            return;
                        }

                        string primaryDocumentFileName = ((ServerQueryResult)loadPrimaryDocumentResult).D as string;
                        // Reports the zero-based row index before signing, so
                        // bwSign_ProgressChanged shows 0 for the first document.
                        m_currentWorker.ReportProgress(i);
                        ClientLogger.Debug(string.Format("Подписываем файл {0}",primaryDocumentFileName));

                        string signResult = m_signer.CalculateURL(string.Format("file:///{0}",primaryDocumentFileName), cryptoSettings.CertID);
                
                        if (!Misc.IsStringEmpty(signResult))
                        {
                            signs[i] = signResult;
                        }
                        else
                        {
                            string message = string.Format(@"Ошибка подписания первичного документа.[{0}][{1}]",cryptoSettings.CertID,primaryDocumentFileName);
                            ClientLogger.Debug(message);
                            result.E = "Ошибка подписания первичного документа";
                            return;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_signInfoDataSet.Tables[1].Rows.Count; i++)
                    {
                        ClientLogger.Debug(string.Format("Данные ЭЦП [{0}, № {1}]",m_documentCode,i));

                        object link = m_signInfoDataSet.Tables[1].Rows[i][LINK_COLUMN];
                        // Rows without a link or text are skipped. Their slots in links and signs
                        // stay null, and the arrays are still sent to SetSignatures with the other
                        // entries.
                        if (Misc.IsStringEmpty(link))
                        {
                            ClientLogger.Error(string.Format("Ошибка получения линка документа #{0}",i));
                            continue;
                        }
                        links[i] = link.ToString();

                        object data = m_signInfoDataSet.Tables[1].Rows[i]["text"];
                        if (Misc.IsStringEmpty(data))
                        {
                            ClientLogger.Error(string.Format("Ошибка получения сигнатуры документа #{0} link={1}", i,links[i]));
                            continue;
                        }
                        string str = data.ToString();

                        if (m_currentWorker != null)
                        {
                            m_currentWorker.ReportProgress(i);
                        }

                        ClientLogger.Debug("Вызываем GetSignature.");
                        signs[i] = m_signer.GetSignature(str, cryptoSettings.CertID, cryptoSettings.Provider);

                        // Unlike a missing link or text, an empty signature stops the whole batch
                        // before anything is saved.
                        if (string.IsNullOrEmpty(signs[i]))
                        {
                            string message = string.Format(@"Процедура формирования ЭЦП вернула пустую строку.[{0}][{1}][{2}]", cryptoSettings.CertID, cryptoSettings.Provider, str);
                            ClientLogger.Error(message);
                            result.E = "Процедура формирования ЭЦП вернула пустую строку.";
                            return;
                        }
                    }
                }

                var serviceResulGetService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!serviceResulGetService.S)
                {
                    result.E = serviceResulGetService.U;
                    return;
                }

                ClientLogger.Debug("Сохраняем сигнатуры на сервис.");
                // Signatures are saved in one call only after all rows were signed, so a failure
                // above leaves the server unchanged.
                result = serviceResulGetService.Service.SetSignatures(SmartClientSettings.ConnectionString, m_documentCode, links, signs);
                // On a null reply, e.Result still holds the initial failing result, whose E is
                // empty.
                if (result == null)
                {
                    ClientLogger.Error("Сервис вернул пустой результат подписывания.");
                    return;
                }
                e.Result = result;
                if (!result.S)
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при подписании документа. {0}", result.E));
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка подписания документа. ", ex);
                // A caught exception becomes a failing result with its message, so e.Error in the
                // completion handler only covers exceptions that escape this catch.
                e.Result = new SignDocumentResult {S = false, E = ex.Message};
            }
            finally
            {
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }

        private void bwSign_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;
            // Buttons are re-enabled before the cancellation check, covering both the success and
            // the failure paths.
            SetButtonsState(true);
            if (e.Cancelled)
            {
                return;
            }

            if (e.Error != null) 
            {
                MessageBox.Show(e.Error.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var signDocumentResult = e.Result as SignDocumentResult;

            if (signDocumentResult == null)
            {
                ClientLogger.Error("Возвращен пустой результат подписывания.");
                MessageBox.Show("Ошибки подписи документа(ов).");
                return;
            }

            // H carries a packed report text. When it is null the report is empty and a failure
            // falls back to a message box.
            var content = signDocumentResult.H == null ? "" : KSPrimary.Misc.UnPackData<string>(signDocumentResult.H);

            if (!signDocumentResult.S)
            {
                string error = string.Format(
                    "Ошибка установки ЭЦП на сервере : {0}", signDocumentResult.E);
                ClientLogger.Error(error);

                if (Misc.IsStringEmpty(content))
                {
                    MessageBox.Show(error, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var printForm = new FormPrint(content) { Text = "Ошибка установки ЭЦП" };
                printForm.ShowDialog();
                return;
            }

            var printForm1 = new FormPrint(content) { Text = "Установка ЭЦП" };
            printForm1.ShowDialog();

            ClientLogger.Debug("Документ успешно подписан");

            HasSigned = true;
            // Reloads so the grid shows the new signatures; this also re-runs the permission
            // checks and resets the sign button.
            LoadSignInfo();
        }

        /// <summary>
        /// Static because it only reads the crypto settings. The completion handler does the form
        /// work.
        /// </summary>
        static private void bwGetSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            var srResult = CryptoSettings.GetCryptoSettings();
            if (!srResult.S)
            {
                ClientLogger.Error(string.Format("Не удалось получить крипто-настройки: алгоритм подписывания, идентификатор ключа. {0}",srResult.L));
            }
            e.Result = srResult;
            e.Cancel = ((BackgroundWorker)sender).CancellationPending;
        }

        private void bwGetSettings_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;
            if (e.Cancelled)
            {
                return;
            }
            var srResult = e.Result as ServerResult;
            if (CommonUtils.ShowErrMsg(srResult, "Не удалось получить крипто-настройки. "))
            {
                SetButtonsState(true);
                return;
            }

            // A successful result is taken to be a ServerQueryResult whose D is a CryptoSettings.
            var cryptoSettings = (CryptoSettings)((ServerQueryResult) srResult).D;
            if (Misc.IsStringEmpty(cryptoSettings.CertID))
            {
                // Without a configured key, the user picks a certificate through m_signer using
                // the filter from the settings. The choice is used only for this signing run.
                cryptoSettings.CertID = m_signer.SelCertificate(cryptoSettings.FilterValue,"");
            }

            ClientLogger.Debug("Крипто настройки успешно получены.");
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Установка ЭЦП", false);
            
            // The settings become the worker argument that bwSign_DoWork reads as e.Argument.
            m_currentWorker = Utils.StartToWork(bwSign_DoWork, bwSign_ProgressChanged, bwSign_RunWorkerCompleted, cryptoSettings);
        }

        private void bwSign_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var value = 0;
            if (e != null)
            {
                value = e.ProgressPercentage;
            }
            string status;
            // The reported value is a zero-based row index. With 3 rows, index 0 shows "Вычисление
            // подписи: 0 из 3", and any value equal to or above the row count shows the saving
            // text.
            if (value < m_signInfoDataSet.Tables[1].Rows.Count)
            {
                status = string.Format("Вычисление подписи: {0} из {1}", value,
                                           m_signInfoDataSet.Tables[1].Rows.Count);
            }
            else
            {
                status = "Сохранение на сервер";
            }
            m_statusmanager.StartProgress(status, false);
        }

        private void ubSign_Click(object sender, EventArgs e)
        {
            m_signer = new CryptoApi();
            m_statusmanager.ShowProgress = true;
            
            m_currentWorker = Utils.StartToWork(bwGetSettings_DoWork, bwGetSettings_RunWorkerCompleted);
            // Disabled until the settings completion (on error) or the signing completion
            // re-enables it through SetButtonsState.
            ubSign.Enabled = false;
            m_statusmanager.StartProgress("Получение крипто-настроек для подписи документа", false);
        }

        private void ubExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormCrypto_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a busy worker is cancelled. Its DoWork copies CancellationPending into
            // e.Cancel, so the completion handler returns without touching the closed form.
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                m_currentWorker.CancelAsync();
            }
            SaveBounds();
        }

        private void ubDelete_Click(object sender, EventArgs e)
        {
            m_statusmanager.ShowProgress = true;
            // Deletion covers every row of the second table. Both buttons stay disabled until
            // bwDeleteSigns_Complete.
            m_currentWorker = Utils.StartToWork(bwDeleteSigns_DoWork, bwDeleteSigns_Complete);
            SetButtonsState(false);
            m_statusmanager.StartProgress("Получение крипто-настроек для подписи документа", false);
        }
        private void bwDeleteSigns_DoWork(object sender, DoWorkEventArgs e)
        {
            // An empty string marks failure: it stays empty when the service is unavailable,
            // refuses, or an exception occurs, and the completion handler then shows an error.
            e.Result = "";

            try
            {
                var serviceResulGetService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!serviceResulGetService.S)
                {
                    return;
                }

                var links = new System.Collections.Generic.List<string>();

                for (int i = 0; i < m_signInfoDataSet.Tables[1].Rows.Count; i++)
                {
                    links.Add(m_signInfoDataSet.Tables[1].Rows[i][LINK_COLUMN].ToString());}

                ServerQueryResult qr = serviceResulGetService.Service.DeleteSignatures(SmartClientSettings.ConnectionString, links.ToArray(), m_documentCode);
                serviceResulGetService = null;

                if (!qr.S)
                {
                    return;
                }

                // The unpacked text is the service's deletion report, shown in FormPrint.
                e.Result = Misc.UnPackData<string>(qr.D as byte[]);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка удаления подписей документов. ", ex);
            }
            finally
            {
                e.Cancel = ((BackgroundWorker)sender).CancellationPending;
            }
        }

        private void bwDeleteSigns_Complete(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;
            if (e.Cancelled)
            {
                return;
            }

            var report = e.Result as string;
            // Buttons are re-enabled before checking the report, so they come back after a failed
            // deletion too.
            SetButtonsState(true);

            if (Misc.IsStringEmpty(report))
            {
                MessageBox.Show("Ошибка удаления ЭЦП документа(ов).", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            var printForm = new FormPrint(report) { Text = "Удаление ЭЦП" };
            printForm.ShowDialog();

            ClientLogger.Debug("Подписи документов успешно удалены.");
            HasSigned = false;
            LoadSignInfo();
        }

        /// <summary>
        /// The sign button needs both this state and the service switch m_isUseSigning. The delete
        /// button follows state alone.
        /// </summary>
        private void SetButtonsState(bool state)
        {
            ubSign.Enabled = state && m_isUseSigning;
            ubDelete.Enabled = state;
        }
    }
}
