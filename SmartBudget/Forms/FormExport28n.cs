/*
 * Dialog that collects a date range, one or two document types and four dictionary selections,
 * then exports data from the server into files in a folder the user picks. A click on the run
 * button packs the choices into ExportParameters and starts a background worker. The worker clears
 * old selections on the service, reads links for new ones, stores the chosen elements under those
 * links and requests the data for each document type. The completion handler runs on the UI
 * thread, asks for a folder, can remove old archives, writes each returned table's rows as files
 * and packs them with the external arj32 program. Each of the four selection checkboxes keeps its
 * state in an OtborArg held in its Tag, which the run button reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

using Infragistics.Win.UltraWinEditors;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormExport28n : BoundsStorableForm
    {
        /// <summary>
        /// Drives the status bar; built with IsBusy as its busy test, so it can ask whether the
        /// export worker is still running.
        /// </summary>
        private readonly StatusBarManager m_statusmanager;

        public FormExport28n()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because statusBar is null until then.
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
        }

        /// <summary>
        /// Replaces the design-time tags of the four selection checkboxes with OtborArg objects
        /// holding a dictionary code and an empty selection. UltraCheckEditor_CheckedChanged and
        /// buttonExec_Click both cast Tag to OtborArg, so they rely on this having run first.
        /// </summary>
        private void FormExport28n_Load(object sender, EventArgs e)
        {

            ultraLabel6.Text = "Отобраны все элементы";
            ultraLabel7.Text = "Отобраны все элементы";
            ultraLabel8.Text = "Отобраны все элементы";
            ultraLabel9.Text = "Отобраны все элементы";
            uceBudgetAccounts.Tag = new OtborArg("28n_baccount", "", "", "", 0);
            uceOKATO.Tag = new OtborArg("28n_ate", "", "", "", 0);
            uceIncome.Tag = new OtborArg("DICTIONARY_KBK_ALL", "", "", "", 0);
            uceIFNS.Tag = new OtborArg("28n_imns", "", "", "", 0);
            // The progress and period panels start hidden, leaving only the status panel.
            statusBar.Panels[1].Visible = false;
            statusBar.Panels[2].Visible = false;

            // Restores the saved window bounds; FormExport28n_FormClosing writes them back with
            // SaveBounds.
            LoadBounds();
        }

        #region StatusBar init

        /// <summary>
        /// Busy test for StatusBarManager: returns false once the status bar is disposed, otherwise
        /// whether the export worker is running.
        /// </summary>
        private bool IsBusy()
        {
            if (statusBar == null || statusBar.IsDisposed)
                return false;
            return (this.bwExport.IsBusy);
        }


        #endregion

        /// <summary>
        /// Shared by all four selection checkboxes. Only a change to checked opens the dictionary;
        /// unchecking leaves OtborArr as it was, and buttonExec_Click reads OtborArr whatever the
        /// checkbox state.
        /// </summary>
        private void UltraCheckEditor_CheckedChanged(object sender, EventArgs e)
        {
            UltraCheckEditor uce = sender as UltraCheckEditor;
            if ((uce == null) || !uce.Checked)
            {
                return;
            }
            OtborArg arg = uce.Tag as OtborArg;
            string dictCode = arg.dictCode;
            // Passes the earlier selection along with the dictionary code.
            Dictionary dictionary = Dictionary.PrepareDictionary(dictCode, arg.OtborArr);

            
            // If loading fails, the error is logged and the tag and label stay unchanged.
            if (!dictionary.GetDictionaryWithProgress())
            {
                ClientLogger.Error(String.Format("Не инициализированный справочник [{0}]", dictCode));
                return;
            }
            dictionary.Show();
            
            // A null result leaves both the stored selection and the label unchanged; an empty
            // array, or one whose first entry is empty, counts as all elements.
            string[] SelectedLinks = dictionary.SelectedLinks;
            if (SelectedLinks == null)
            {
                return;
            }
            // Example: links {"12","40","7"} are stored as "12,40,7" and the label shows a count
            // of 3.
            arg.OtborArr = string.Join(",", SelectedLinks);
            string selMessage = (SelectedLinks.Length == 0 || String.IsNullOrEmpty(SelectedLinks[0])) ? "Отобраны все элементы" : String.Format("Отобрано элементов: {0}", SelectedLinks.Length);
            // The label is chosen by the checkbox Name, so renaming a checkbox in the designer
            // stops its label from updating.
            switch (uce.Name)
            {
                case "uceBudgetAccounts":
                    ultraLabel6.Text = selMessage;
                    break;

                case "uceOKATO":
                    ultraLabel7.Text = selMessage;
                    break;

                case "uceIncome":
                    ultraLabel8.Text = selMessage;
                    break;

                case "uceIFNS":
                    ultraLabel9.Text = selMessage;
                    break;
            }
        }

        /// <summary>
        /// At least one document type must be ticked, and a click while the worker is still running
        /// is ignored.
        /// </summary>
        private void buttonExec_Click(object sender, EventArgs e)
        {
            if (!uceDocumentType1.Checked && !uceDocumentType5.Checked)
            {
                MessageBox.Show("Не выбран тип документа для выгрузки");
                return;
            }
            if (bwExport.IsBusy)
            {
                return;
            }
            // Both dates are converted from the editors' short date strings to KlondikeDate form;
            // the empty-file flag travels as the text "1" or "0".
            ExportParameters exportParameters = new ExportParameters
                                                    {
                                                        beginDate = DateTimeConverter.ConvertYMD(ultraDateTimeEditor1.DateTime.ToShortDateString(), DateTimeConverter.SmartDateFormat.KlondikeDate),
                                                        endDate = DateTimeConverter.ConvertYMD(ultraDateTimeEditor2.DateTime.ToShortDateString(), DateTimeConverter.SmartDateFormat.KlondikeDate),
                                                        notCreateEmptyFiles = uceNotCreateEmpty.Checked ? "1" : "0",
                                                        documentTypes = new string[] {}
                                                    };
            // One code is added per ticked box, so the worker later builds one parameter set for
            // each.
            List<string> documentTypes = new List<string>();
            if (uceDocumentType1.Checked)
            {
                documentTypes.Add("1");
            }
            if (uceDocumentType5.Checked)
            {
                documentTypes.Add("5");
            }
            exportParameters.documentTypes = documentTypes.ToArray();
            // selectionNames, rowFilters, links and selectionEditors are parallel by index: 0 is
            // budget accounts with orders = 1, 1 is IFNS with orders = 2, 2 is OKATO with orders =
            // 3, 3 is income with orders = 4. Reordering one array without the others pairs
            // selections with the wrong links.
            exportParameters.selectionNames = new[] {"счета бюджета", "ИМНС", "ОКАТО", "доходов"};
            exportParameters.rowFilters = new[] {"orders = 1", "orders = 2", "orders = 3", "orders = 4"};
            exportParameters.links = new string[4];
            UltraCheckEditor[] selectionEditors = new[] {uceBudgetAccounts, uceIFNS, uceOKATO, uceIncome};
            for (int i = 0; i < selectionEditors.Length; i++)
            {
                // Each entry is the comma-joined selection text; it is empty when no element was
                // chosen.
                exportParameters.links[i] = (selectionEditors[i].Tag as OtborArg).OtborArr;
            }
            // Starts the worker; the IsBusy check above is what keeps a second run from starting
            // while this one is running.
            bwExport.RunWorkerAsync(exportParameters);
            m_statusmanager.StartProgress(Properties.Resources.ProgressExport28n, false);
        }

        /// <summary>
        /// Deletes, in the given folder, archives matching T0, five characters, then the last digit
        /// of the current year (Substring(3) of the four-digit year), with extension arj. For a
        /// year ending in 7 the mask is T0?????7.arj. A file that cannot be deleted is logged and
        /// the remaining files are still tried.
        /// </summary>
        private static void DeleteOldFiles(string path)
        {
            // --удаление старых файлов посылок
            DirectoryInfo di = new DirectoryInfo(path);
            FileInfo[] fiArr = di.GetFiles(string.Format("T0?????{0}.arj", DateTime.Now.Year.ToString().Substring(3)));

            foreach (FileInfo fi in fiArr)
            {
                try
                {
                    fi.Delete();
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(string.Format("Ошибка при попытке удалить старые файл 28Н [{0}]", fi.Name), ex);
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Worker thread

        /// <summary>
        /// Runs on the worker thread and makes four service calls in fixed order: clear old
        /// selections, read links for the new ones, store the chosen elements under those links,
        /// fetch the data. Each step writes its result to e.Result before checking it, so the first
        /// failure returns carrying that result and the completion handler shows its error.
        /// </summary>
        private void bwExport_DoWork(object sender, DoWorkEventArgs e)
        {
            ExportParameters exportParameters = (ExportParameters) e.Argument;

            // A failed service lookup is passed on unchanged as the result.
            global::KSCommon.Services.ServerGetResult serviceResult = global::KSCommon.Services.ServiceWrapper.GetService((SmartClientSettings.ConnectionString));
            if (!serviceResult.S)
            {
                e.Result = serviceResult;
                return;
            }
            ClientLogger.Debug("Удаляем из object_var старые отборы для 28Н, создаем новые.");
            global::KSCommon.Services.ServerResult result;
            // --Удаляем из object_var старые отборы

            try
            {
                result = serviceResult.Service.Delete28nSelects(SmartClientSettings.ConnectionString);
                e.Result = result;
                if (!result.S)
                {
                    ClientLogger.Error(String.Format( "Ошибка на сервисе при удалении из старых отборов 28н. {0}", result.L));
                    return;
                }
            }
            catch (Exception Ex)
            {
                ClientLogger.Error("Ошибка при удалении старых отборов для 28н. ", Ex);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, Ex);
                return;
            }
            // -- получаем линки отборов(запрос в сервис)
            string[] selectionLinks;
            DataSet resultDataSet;
            try
            {
                global::KSCommon.Services.ServerQueryResult queryresult = serviceResult.Service.Get28nSelects(SmartClientSettings.ConnectionString);
                e.Result = queryresult;
                if (!queryresult.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе получения линков на отборы 28н. {0}", queryresult.L));
                    return;
                }
                // The reply is packed bytes, unpacked into a DataSet whose first table provides
                // the orders and link columns that GetSelectionLinks reads.
                resultDataSet = Misc.UnPackData<DataSet>(queryresult.D as byte[]);
                selectionLinks = GetSelectionLinks(resultDataSet, exportParameters);
                // Null means a selection with chosen elements has no link row. It is turned into
                // an error result here, because e.Result would otherwise still hold the successful
                // query result.
                if (selectionLinks == null)
                {
                    ClientLogger.Error("Не удалось получить линки для 28н.");
                    e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, false, "Не удалось получить линки для 28н.", "Не удалось получить линки для 28н.");
                    return;
                }
            }
            catch (Exception Ex)
            {
                ClientLogger.Error("Ошибка при получения линков на отборы для 28н. ", Ex);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, Ex);
                return;
            }

            ClientLogger.Debug("Заполняем object_var_records значениями отборов");
            try
            {
                // Sends the four links together with the four comma-joined selections, in the same
                // index order.
                result = serviceResult.Service.Set28nSelects(SmartClientSettings.ConnectionString, selectionLinks, exportParameters.links);
                e.Result = result;
                if (!result.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сохранении значений отборов 28н. {0}", result.L));
                    return;
                }
            }
            catch (Exception Ex)
            {
                ClientLogger.Error("Не удалось сохраненить значения отборов 28н. ", Ex);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, Ex );
                return;
            }
            resultDataSet = new DataSet();
            List<string[]> sqlSelectsParams = new List<string[]>();
            // Builds one nine-item parameter array per document type, so ticking both types sends
            // two arrays in one call.
            foreach (string documentType in exportParameters.documentTypes)
            {
                sqlSelectsParams.Add(GetExportSqlParams(selectionLinks, documentType, exportParameters));
            }
            try
            {
                // e.Result is assigned here only on failure, so on success it still refers to the
                // Set28nSelects result.
                global::KSCommon.Services.ServerQueryResult queryResult = serviceResult.Service.Get28nData(SmartClientSettings.ConnectionString, sqlSelectsParams.ToArray());
                if (!queryResult.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении данных 28н. {0}", queryResult.L));
                    e.Result = queryResult;
                    return;
                }
                
                // After this block the data set is stored in D of that Set28nSelects result
                // object, which is where the completion handler reads it.
                resultDataSet = Misc.UnPackData<DataSet>(queryResult.D as byte[]);
            }
            catch (Exception Ex)
            {
                ClientLogger.Error("Не удалось получить данные 28н. ", Ex);                
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, Ex);
                return;
            }            
            ((global::KSCommon.Services.ServerQueryResult) result).D = resultDataSet;
        }

        #region GetSelectionLinks

        /// <summary>
        /// Starts with "0" for all four selections. For each selection whose links text is
        /// non-empty, it filters the service table by that selection's orders value and takes the
        /// link of the first matching row. Example: links {"", "", "3,9", ""} filters only on
        /// orders = 3 and returns {"0","0",that link,"0"}. A missing row or a DBNull link returns
        /// null.
        /// </summary>
        private static string[] GetSelectionLinks(DataSet resultDataSet, ExportParameters exportParameters)
        {
            string[] selectionLinks = new[] {"0", "0", "0", "0"};
            DataView dataView = resultDataSet.Tables[0].DefaultView;
            for (int i = 0; i < exportParameters.rowFilters.Length; i++)
            {
                if (Misc.IsStringEmpty(exportParameters.links[i]))
                {
                    continue;
                }
                dataView.RowFilter = exportParameters.rowFilters[i];
                if (dataView.Count == 0 || dataView[0]["link"] == DBNull.Value)
                {
                    ClientLogger.Error(String.Format("Не удалось получить линк на созданный отбор {0} по 28Н", exportParameters.selectionNames[i]));
                    return null;
                }
                selectionLinks[i] = dataView[0]["link"].ToString();
            }
            return selectionLinks;
        }

        /// <summary>
        /// Positional array: begin date, end date, the four selection links in index order, today's
        /// date in KlondikeDate form, the empty-file flag and the document type.
        /// </summary>
        private static string[] GetExportSqlParams(string[] selectionLinks, string documentType, ExportParameters exportParameters)
        {
            return new[]
                       {
                           exportParameters.beginDate,
                           exportParameters.endDate,
                           selectionLinks[0],
                           selectionLinks[1],
                           selectionLinks[2],
                           selectionLinks[3],
                           DateTimeConverter.ConvertYMD(DateTime.Now.ToShortDateString(), DateTimeConverter.SmartDateFormat.KlondikeDate),
                           exportParameters.notCreateEmptyFiles,
                           documentType
                       };
        }

        #endregion

        /// <summary>
        /// Packs each file into its own archive beside it by running arj32 in the file's directory
        /// with the bare file name, waiting for it to exit. The archive name drops everything from
        /// the last dot, so T01X.123 becomes T01X.arj, while a name with no dot gets .arj appended.
        /// Returns false if any run exits non-zero or throws, but still tries every file.
        /// </summary>
        private static bool ArjFiles(IDictionary<string, string> files)
        {
            string archiveName;
            bool packed = true;
            foreach (var fileNamePair in files)
            {
                FileInfo fileInfo = new FileInfo(fileNamePair.Key);

                if (fileInfo.Name.IndexOf('.') > -1)
                {
                    archiveName = String.Format(@"{0}{1}{2}.arj", fileInfo.DirectoryName,
                                                         Path.DirectorySeparatorChar,
                                                         fileInfo.Name.Substring(0,
                                                                                 fileInfo.Name.
                                                                                     LastIndexOf('.')));
                }
                else
                {
                    archiveName = String.Format("{0}.arj", fileInfo.FullName);
                }
                ClientLogger.Debug(String.Format("Запаковка файла {0} в архив {1}.", fileInfo.FullName, archiveName));
                Process arj32Process = new Process();
                try
                {
                    // An existing archive is removed first, so the new archive holds only this
                    // file.
                    if (File.Exists(archiveName))
                    {
                        File.Delete(archiveName);
                    }
                    arj32Process.StartInfo.FileName = @"arj32";
                    arj32Process.StartInfo.Arguments = String.Format(" a \"{0}\" \"{1}\"", archiveName,
                                                                      fileInfo.Name);
                    arj32Process.StartInfo.WorkingDirectory = fileInfo.DirectoryName;
                    arj32Process.Start();
                    arj32Process.WaitForExit();
                    packed &= arj32Process.ExitCode == 0;
                    arj32Process.Close();
                }
                catch (System.IO.IOException exIO)
                {
                    ClientLogger.Error("IOException при упаковке файла.", exIO);
                    packed = false;
                }
                catch (Exception ex)
                {
                    ClientLogger.Error("Exception при упаковке файла.", ex);
                    packed = false;
                }
            }
            return packed;
        }

        /// <summary>
        /// Writes each value to its key path in windows-1251, replacing any existing file. A write
        /// error is logged and shown in a message box, and then the next file is tried; the caller
        /// goes on to pack regardless.
        /// </summary>
        private static void WriteDataToFiles(IDictionary<string, string> files)
        {
            foreach (var fileNamePair in files)
            {
                StreamWriter streamWriter = null;
                try
                {
                    streamWriter = new StreamWriter(fileNamePair.Key, false, Encoding.GetEncoding("windows-1251"));
                    streamWriter.Write(fileNamePair.Value);
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(String.Format("Ошибка при записи в файл {0}", fileNamePair.Key), ex);
                    MessageBox.Show(String.Format("Ошибка при записи в файл.\r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (streamWriter != null)
                        streamWriter.Close();
                }
            }
        }

        /// <summary>
        /// Removes the unpacked files; paths that no longer exist are skipped and delete errors are
        /// only logged.
        /// </summary>
        private static void DeleteFiles(IDictionary<string, string> files)
        {
            foreach (string fileName in files.Keys)
            {
                if (File.Exists(fileName))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(String.Format("Ошибка при удалении файла {0}", fileName), ex);
                    }
                }
            }
        }

        #endregion

        #region bwExprot_Complete

        private void bwExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is always set by DoWork before it returns, so any failure path arrives here
            // as a server result with an error flag; an exception the worker throws arrives as
            // e.Error and is shown the same way. The folder is chosen only after the data has
            // arrived.
            global::KSCommon.Services.ServerResult result = e.Error != null ? global::KSCommon.Services.ServiceWrapper.GetResultObject(null, e.Error) : e.Result as global::KSCommon.Services.ServerResult;
            if (result.ShowErrMsg("Произошла ошибка при получении информации для выгрузки. "))
            {
                return;
            }
            // Reached only when no error was shown, so result is the query result whose D was set
            // to the data set at the end of bwExport_DoWork.
            DataSet dataSet = (DataSet) ((global::KSCommon.Services.ServerQueryResult) result).D;
            // Cancelling the folder choice discards the fetched data; a new run has to fetch it
            // again.
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Old archives are removed before this run writes anything, so the new archives are
            // not affected.
            if (uceDeleteOldFiles.Checked)
            {
                DeleteOldFiles(folderBrowserDialog.SelectedPath);
            }

            // Each table is handled as a batch of write, pack and delete, leaving only the
            // archives in the folder; when packing fails the written files stay. A repeated
            // cNameFile within one table would make files.Add throw.
            foreach (DataTable resultTable in dataSet.Tables)
            {
                Dictionary<string, string> files = new Dictionary<string, string>();
                foreach (DataRow row in resultTable.Rows)
                {
                    // Each row becomes one file: cNameFile gives its name inside the chosen folder
                    // and cText its content.
                    var fileName = String.Format(@"{0}{1}{2}", folderBrowserDialog.SelectedPath, Path.DirectorySeparatorChar, row["cNameFile"]);
                    var data = row["cText"].ToString();
                    files.Add(fileName, data);
                }
                WriteDataToFiles(files);
                if (ArjFiles(files))
                {
                    DeleteFiles(files);
                }
                else
                {
                    MessageBox.Show("Не удалось упаковать файлы выгрузки архиватором arj32, файлы оставлены неупакованными.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }            
        }

        #endregion

        /// <summary>
        /// Saves the window bounds on every close, including Cancel, for LoadBounds to restore.
        /// </summary>
        private void FormExport28n_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }
    }
}
